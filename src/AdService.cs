/*
 * Fetches marketplace ads from the main server over HTTP and turns the JSON reply into TitledImage
 * items for a list dialog. RefreshAds calls FetchAds with the "clientTake" setting as the category
 * and opens the dialog only when at least one ad came back. FetchAds builds the query from
 * serverUrl, adminPath, the "bid" setting and an optional category. It then checks the raw text
 * for error markers and maps each envelope's publi item through the nested AdResponse, AdEnvelope
 * and AdItem classes that Newtonsoft.Json fills.
 */
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System;
using Newtonsoft.Json;
using System.Data;

public sealed class AdService
{
    public AdService()
    {
    }

    //servidor principal
    static string serverUrl = App.Printing.MainWindow.DefaultLabel;
    //path do servidor 
    static string adminPath = "/admin/";
    //retorna a lista de publicações do marketplace
    public static List<TitledImage> FetchAds(string category)
    {
        string response;
        List<TitledImage> ads = new List<TitledImage>();
        try
        {
            using (WebClient client = new WebClient())
            {
                // The parts are joined with no separators. A null category is not equal to
                // string.Empty, so it still appends the bare word "category".
                System.Uri uri = new System.Uri(serverUrl + adminPath +
                    "clientSearch" +
                        AppSettings.GetInstance().GetValue("bid") +
                            (category != string.Empty ? "category" + category : string.Empty));

                response = client.DownloadString(uri);
            }

            // A reply containing "error400" is shown to the user in full and gives an empty list.
            // A reply containing "typeof" is parsed as a JSON object, and only its error field is
            // shown.
            if (response.Contains("error400"))
            {
                DialogService.ShowMessageWindow(response);
                return ads;
            }
            else if (response.Contains("typeof"))
            {
                response = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(response, new { error = string.Empty }).error;
                DialogService.ShowMessageWindow(response);
                return ads;
            }

            // A reply containing "error en" gives an empty list without any message.
            if (!response.Contains("error en"))
            {
                Console.WriteLine(response);
                AdResponse result = Newtonsoft.Json.JsonConvert.DeserializeObject<AdResponse>(response);

                // If the reply has no publis array, this loop throws and the catch below takes
                // over.
                foreach (AdEnvelope section in result.publis)
                {
                    ads.Add(new TitledImage(section.publi.Url, section.publi.Image,
                        section.publi.titulo,
                        section.publi.texto));
                }
            }
        }
        catch (System.Exception)
        {
            // Any failure, from the network or from JSON parsing, is only written to the console.
            // Items added before the failure stay in the returned list.
            Console.WriteLine("Error en");
        }
        return ads;
    }
    public static void RefreshAds()
    {
        List<TitledImage> listimage = FetchAds(AppSettings.GetInstance().GetValue("clientTake"));

        if (listimage.Count > 0)
            DialogService.ShowListDialog(listimage);
    }

    /// <summary>
    /// JSON wrapper whose publi property holds one ad.
    /// </summary>
    public sealed class AdEnvelope
    {
        private AdItem item;
        public AdEnvelope()
        {
        }

        public AdItem publi
        {
            get { return this.item; }
            set { this.item = value; }
        }
    }

    /// <summary>
    /// The properties titulo, texto and Url bind to JSON keys of the same names through
    /// Newtonsoft's default name matching. Image binds to the "img" key.
    /// </summary>
    public sealed class AdItem
    {
        private string title;
        private string text;
        private string image;
        private string url;
        public AdItem()
        {
        }

        public string titulo
        {
            get { return this.title; }
            set { this.title = value; }
        }
        public string texto
        {
            get { return this.text; }
            set { this.text = value; }
        }
        [JsonProperty("img")]
        public string Image
        {
            get { return this.image; }
            set { this.image = value; }
        }
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }
    }

    /// <summary>
    /// Root of the ad reply; FetchAds walks its publis list.
    /// </summary>
    public sealed class AdResponse
    {
        private IList<AdEnvelope> items;

        public AdResponse()
        {
        }

        public IList<AdEnvelope> publis
        {
            get { return this.items; }
            set { this.items = value; }
        }
    }
}
