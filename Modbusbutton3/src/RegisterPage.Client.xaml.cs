/*
 * Sends an email address and plant name to a given URL as a form-encoded POST with a 10-second
 * timeout and returns the response body as text. If any exception is thrown, it shows a
 * no-connection alert on this page and returns "2" instead of a body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Modbusbutton3
{
    public partial class RegisterPage : ContentPage
    {

        private async Task<string> register_client(string email, string plant_name, string URL)
        {

            try
            {
                var req_content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("email", email),
                    new KeyValuePair<string, string>("plant_name", plant_name)

                });

                var httpClient = new System.Net.Http.HttpClient()
                {
                    Timeout = TimeSpan.FromSeconds(10)

                };


                // A non-success HTTP status does not throw here, so an error response body is
                // returned just like a normal reply.
                var res = await httpClient.PostAsync(URL, req_content);

                var content = await res.Content.ReadAsStringAsync();

                return content;
            }
            catch (Exception ex)
            {

                // Every exception, including a timeout, ends up here with the same connection
                // message.
                await DisplayAlert("", "No Internet connection available. If your mobile device is already connected to the Internet, check the signal quality or select another Internet access point.", "ok");
                return "2";


            }

        }

    }
}
