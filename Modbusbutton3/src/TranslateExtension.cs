using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    /// <summary>
    /// The {i18n:Translate Key} markup of UpdatePage.xaml. The app holds no resource table for
    /// these keys, so the key itself is the text; the page's Change_Language sets the labels in
    /// the chosen language.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text;
        }
    }
}
