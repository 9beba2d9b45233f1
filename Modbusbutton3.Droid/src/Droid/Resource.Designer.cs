#pragma warning disable 1591

namespace Modbusbutton3.Droid
{
	/// <summary>
	///  Resource  
	/// </summary>
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
