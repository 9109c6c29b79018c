using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;


namespace DorvoLia
{
    class Amazon
    { 
        /// <summary>
        /// This module upload files to cloud
        /// </summary>
        /// <param name="filePath"> path of file to upload</param>
        /// <param name="filename">filename to be stored on cloud.</param>
        /// <returns>bool value denotes whether the upload has successfull or not</returns>
        
        public static bool uploadToAmazon(string filePath,string filename)
        {
            using (HttpClient client = new HttpClient())
            {

                client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["uploadApiAddress"]);
                client.DefaultRequestHeaders.Add("x-api-key", "YOUR_API_KEY");

                Task<HttpResponseMessage> task = Task.Run(() => client.GetAsync("default?file=" + filename));
                task.Wait();
                HttpResponseMessage response = task.Result;
                HttpStatusCode statuscode = response.StatusCode;
                string code = statuscode.ToString();
                if (code == "OK")
                {
                    var responsem = Task.Run(() => response.Content.ReadAsStringAsync()).Result;
                    dynamic data = JsonConvert.DeserializeObject(responsem);
                    string ur = Convert.ToString(data.body);
                    ur = ur.Trim('"');

                    ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                   
                    Task<HttpResponseMessage> task1 = Task.Run(() => client.PutAsync(ur, fileContent));
                    task1.Wait();
                    HttpResponseMessage response1 = task1.Result;
                    return response1.IsSuccessStatusCode;
                }
                else
                    return false;
            }


        }
    }
}
