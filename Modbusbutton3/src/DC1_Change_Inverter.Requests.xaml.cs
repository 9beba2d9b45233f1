/*
 * Six async methods on this page each post a JSON request built from the caller's mode string to
 * the given URL and turn the reply into their own result type. Each one serializes the request on
 * a thread-pool task, sends it with a new HttpClient that has a 15-second timeout, and
 * deserializes the reply body only when the status code is a success. A failing status or any
 * exception makes the method return a fallback field of the class instead of throwing, so every
 * caller gets a value back. The methods share no state beyond reading those fallback fields.
 */
using System;

using Xamarin.Forms;
using OxyPlot;
using System.Net.Http;
using System.Threading.Tasks;

using OxyPlot.Series;
using Xamarin.Forms.Xaml;
using System.Text;

using Newtonsoft.Json;
using OxyPlot.Axes;

namespace Modbusbutton3
{
    //==================================================
    //　ビューの定義と初期化
    //==================================================
    public partial class DC1_Change_Inverter : ContentPage
    {
        //=====================================================
        //　new構造体の定義
        //=====================================================
      

        //=============================================
        //　RS485情報取得 処理
        //　関数名　 　 　：　get_RS485_Info
        //　引　数　 　 　：　
        //　返り値　　　　：　
        //　呼び出し元　　：　RS485接続情報　表示ボタン　
        //=============================================
        public async Task<RS485_Info> get_RS485_Info(string mode, string URL)
        {
            // Every request method in this page has this same shape; only the mode string and the
            // result type differ.
            try
            {
                // Task.Run moves serialization onto a thread-pool thread, and the awaited value is
                // the JSON text of the request object.
                string json = await Task.Run(() =>
                {
                    // The url member is always the fixed "app_con_req"; only request changes,
                    // taking mode exactly as passed, null included.
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                // The body is sent as UTF-8 with an application/json content type.
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // Each call creates its own client; when the 15-second timeout expires, PostAsync
                // throws, and the catch below turns that into the fallback.
                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                // An unreachable host or a malformed or null URL throws here and also ends in the
                // catch.
                var result = await httpClient.PostAsync(URL, content);

                // Only 2xx statuses count as success; any other status returns the fallback
                // without reading the body.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // By default the client buffers the whole body before PostAsync completes, so
                    // this second read returns the same text as the awaited one. JSON that does
                    // not match RS485_Info throws and is caught, while a literal null body makes
                    // this method return null.
                    RS485_Info data = JsonConvert.DeserializeObject<RS485_Info>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    // A failing status and a thrown exception both return the same field, so a
                    // caller cannot tell which one happened.
                    return RS485_Info_no_result;
                }
            }
            catch (Exception e3)
            {
                // This catch covers every step above: serialization, sending, timeout, reading and
                // deserialization.
                return RS485_Info_no_result;
            }
        }

        //=============================================
        //　WiFi情報取得 処理
        //　関数名　 　 　：　get_WiFi_Info
        //　引　数　 　 　：　
        //　返り値　　　　：　
        //　呼び出し元　　：　WiFi接続情報　表示ボタン　
        //=============================================
        public async Task<WiFi_Info> get_WiFi_Info(string mode, string URL)
        {
            // Only the result type and fallback field differ from get_RS485_Info; the request JSON
            // has the same url and request members.
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // The timeout is 15 seconds here too; when it expires the call ends in the catch
                // and returns WiFi_Info_no_result.
                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                // A non-2xx status returns WiFi_Info_no_result without reading the body.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // The body is parsed as WiFi_Info, and a shape mismatch throws into the catch
                    // below.
                    WiFi_Info data = JsonConvert.DeserializeObject<WiFi_Info>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    return WiFi_Info_no_result;
                }
            }
            catch (Exception e3)
            {
                // Every exception returns the same fallback field as a failing status.
                return WiFi_Info_no_result;
            }
        }

        //=============================================
        //　スレーブ検索リクエスト取得 処理
        //　関数名　 　 　：　get_Search_New_Inverter()
        //　引　数　 　 　：　
        //　返り値　　　　：　スレーブ検索リクエスト
        //　呼び出し元　　：　スレーブ検索リクエスト　表示ボタン　
        //=============================================
        public async Task<Search_New_Inverter_Request> get_Search_New_Inverter(string mode, string URL)
        {
            // mode is what tells the server which request this is, because url is the same fixed
            // value for every method.
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                // A non-2xx status skips the body and goes to Search_New_Inverter_No_Result.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // The reply is parsed as Search_New_Inverter_Request, even though this is the
                    // reply and not the request that was sent.
                    Search_New_Inverter_Request data = JsonConvert.DeserializeObject<Search_New_Inverter_Request>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    return Search_New_Inverter_No_Result;
                }
            }
            catch (Exception e3)
            {
                // The exception path gives the same fallback as the failing-status path.
                return Search_New_Inverter_No_Result;
            }
        }


        //=============================================
        //　コントローラ状態取得 処理
        //　関数名　 　 　：　get_Change_Inverter_Status
        //　引　数　 　 　：　
        //　返り値　　　　：　
        //　呼び出し元　　：　コントローラ状態、コントローラ状態リセット　
        //=============================================
        public async Task<Change_Inverter_Status> get_Change_Inverter_Status(string mode, string URL)
        {
            // The mode passed in decides which status operation the server runs; this method only
            // relays the reply.
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                // A non-2xx status returns Change_Inverter_Status_No_Result.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // The buffered body is parsed into Change_Inverter_Status.
                    Change_Inverter_Status data = JsonConvert.DeserializeObject<Change_Inverter_Status>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    return Change_Inverter_Status_No_Result;
                }
            }
            catch (Exception e3)
            {
                // A timeout, a send failure or a parse failure all return
                // Change_Inverter_Status_No_Result.
                return Change_Inverter_Status_No_Result;
            }
        }



        //=============================================
        //　スレーブ検索リクエスト検索 処理
        //　関数名　 　 　：　get_Search_New_Inverter_WiFi()
        //　引　数　 　 　：　
        //　返り値　　　　：　
        //　呼び出し元　　：　WiFiスレーブ検索リクエスト結果表示　
        //=============================================
        public async Task<Search_New_Inverter_WiFi_Result> get_Search_New_Inverter_WiFi(string mode, string URL)
        {
            // This method and get_Search_New_Inverter_RS485 differ only in their result type and
            // fallback field; mode is passed through in the same way.
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                // A non-2xx status returns Search_New_Inverter_WiFi_No_Result.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // The buffered body is parsed as Search_New_Inverter_WiFi_Result.
                    Search_New_Inverter_WiFi_Result data = JsonConvert.DeserializeObject<Search_New_Inverter_WiFi_Result>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    return Search_New_Inverter_WiFi_No_Result;
                }
            }
            catch (Exception e3)
            {
                // An exception here yields Search_New_Inverter_WiFi_No_Result.
                return Search_New_Inverter_WiFi_No_Result;
            }
        }

        //=============================================
        //　スレーブ検索リクエスト検索 処理
        //　関数名　 　 　：　get_Search_New_Inverter_RS485()
        //　引　数　 　 　：　
        //　返り値　　　　：　
        //　呼び出し元　　：　RS485スレーブ検索リクエスト結果表示　
        //=============================================
        public async Task<Search_New_Inverter_RS485_Result> get_Search_New_Inverter_RS485(string mode, string URL)
        {
            // Same sequence again: serialize, post with a 15-second timeout, check the status,
            // deserialize.
            try
            {
                string json = await Task.Run(() =>
                {
                    app_connection_request rclass = new app_connection_request
                    {
                        url = "app_con_req",
                        request = mode

                    };
                    return JsonConvert.SerializeObject(rclass);
                });

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpClient httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(15);
                var result = await httpClient.PostAsync(URL, content);

                // A non-2xx status returns Search_New_Inverter_RS485_No_Result.
                if (result.IsSuccessStatusCode)
                {
                    //読み出し最後のテキストマーカーが送られない対策。
                    await result.Content.ReadAsStringAsync();
                    // The buffered body is parsed as Search_New_Inverter_RS485_Result.
                    Search_New_Inverter_RS485_Result data = JsonConvert.DeserializeObject<Search_New_Inverter_RS485_Result>(result.Content.ReadAsStringAsync().Result);
                    return data;
                }
                else
                {
                    return Search_New_Inverter_RS485_No_Result;
                }
            }
            catch (Exception e3)
            {
                // Any exception returns Search_New_Inverter_RS485_No_Result, the same value as a
                // failing status.
                return Search_New_Inverter_RS485_No_Result;
            }
        }
    }
}
