/*
 * Builds a tabbed page whose tabs depend on Global.Inv_Model_Name. DRM_Page is added unless the
 * name is "M70A_260". PartialExport_Page is added only when the name is exactly "H5A_222 ".
 * DryContact_Page is always added, and this order sets the tab order. The title is then chosen
 * from Global.LanguageSet.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Modbusbutton3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherPage : TabbedPage
    {
        public OtherPage()
        {
            Global.nowpage = 14;
            // Required
            InitializeComponent();

            // A null name compares as unequal, so DRM_Page is still added.
            if (String.Compare(Global.Inv_Model_Name, "M70A_260") != 0)
            {
                this.Children.Add(new DRM_Page());
            }

            // The match includes the trailing space, so "H5A_222" without it adds no tab.
            if (String.Compare(Global.Inv_Model_Name, "H5A_222 ") == 0)
            {
                this.Children.Add(new PartialExport_Page());
            }

            this.Children.Add(new DryContact_Page());

            // Right here we can start setting the tabbed page properties
            switch (Global.LanguageSet)
            {
                case 0:
                    this.Title = "OTHER";
                    break;
                case 1:
                    this.Title = "其他";
                    break;
                case 2:
                    this.Title = "Andere";
                    break;
                case 3:
                    this.Title = "Autre";
                    break;
                case 4:
                    this.Title = "その他";
                    break;
                // Any LanguageSet value outside 0 to 4, such as 7, gets the same title as 0.
                default:
                    this.Title = "OTHER";
                    break;
            }


        }

        protected override bool OnBackButtonPressed()
        {
            return true; //True表示不可返回
        }

    }

}
