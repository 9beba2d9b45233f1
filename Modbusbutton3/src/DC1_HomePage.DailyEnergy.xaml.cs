/*
 * Part of the home page class: one method fills the 24 hourly slots of E_data.energy with rising
 * values, and an override handles the hardware back button so it doesn't navigate away.
 */
using System;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;
using Xamarin.Forms;
using Newtonsoft.Json;
using OxyPlot.Xamarin.Forms;
using OxyPlot;
using Plugin.Geolocator;
using System.Runtime.CompilerServices;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.IO;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;





namespace Modbusbutton3
{
    public partial class DC1_HomePage : ContentPage
    {





        private void Fake_Daily_Energy()
        {
            // A byte counter covers hours 0 through 23, so E_data.energy must hold at least 24
            // elements.
            for (byte i = 0; i < 24; i++)
            {
                // Each slot gets its own index as its value, so hour 5 stores 5.
                E_data.energy[i] = i;
            }

        }



        protected override bool OnBackButtonPressed()
        {
            // You can also return true if you don't want to close the page
            return true;
        }



    }
}
