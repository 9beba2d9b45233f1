/*
 * Declares an empty public class with no fields, methods or behavior.
 */
namespace Modbusbutton3
{
    public class DC1_URL
    {
    }
}
