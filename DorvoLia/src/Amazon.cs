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
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseBody = Task.Run(() => response.Content.ReadAsStringAsync()).Result;
                    dynamic data = JsonConvert.DeserializeObject(responseBody);
                    string uploadUrl = Convert.ToString(data.body);
                    uploadUrl = uploadUrl.Trim('"');

                    ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                   
                    Task<HttpResponseMessage> uploadTask = Task.Run(() => client.PutAsync(uploadUrl, fileContent));
                    uploadTask.Wait();
                    HttpResponseMessage uploadResponse = uploadTask.Result;
                    return uploadResponse.IsSuccessStatusCode;
                }
                else
                    return false;
            }


        }
    }
}
