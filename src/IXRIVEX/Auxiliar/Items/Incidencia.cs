/*
 * Holds the fields of a support report and sends them to a remote endpoint. The constructor copies
 * the strings and turns the phone text into an int. Enviar sends the fields as a URL-encoded body
 * built by BuildRequestBody, then reads the reply. On success it stores a prefixed number parsed
 * from the JSON reply in Number. Enviar returns true only when the reply has no error marker and
 * the number differs from a fixed value. Any exception on the way is logged and gives false.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace IXRIVEX.Auxiliar.Items {    
    public class Incidencia {
        private string number, _nombre, _mail, _problema, _equipo, _version;
        private int _telefono;
        private string _licencia;
        private int _valid;
        /// <summary>
        /// The endpoint is fixed when the instance is created, from MainWindow.DefaultLabel
        /// followed by a resource suffix.
        /// </summary>
        private string _ticketAPI = global::App.Printing.MainWindow.DefaultLabel + StringResources.Get(-108804947);

        public Incidencia(string _nombre, string _mail, string _telefono,
            string _problema, string _equipo, string _version, string _licencia, int _valid) {
            this.Nombre = _nombre;
            this.Correo = _mail;
            this.Problema = _problema;
            try {
                // Convert.ToInt32 returns 0 for null. Non-numeric text throws, and so does a value
                // above 2147483647, such as an eleven-digit number; both end in the catch and
                // store 0.
                this.Telefono = Convert.ToInt32(_telefono);
            } catch (Exception) {
                Telefono = 0;
            }
            this.Equipo = _equipo;
            this.Version = _version;
            this.Licencia = _licencia;
            this.Valid = _valid;
        }

        public string Number {
            get => number;
            set => number = value;
        }

        public string Nombre {
            get => _nombre;
            set => _nombre = value;
        }

        public string Correo {
            get => _mail;
            set => _mail = value;
        }

        public string Problema {
            get => _problema;
            set => _problema = value;
        }

        public string Equipo {
            get => _equipo;
            set => _equipo = value;
        }


        public string Version {
            get => _version;
            set => _version = value;
        }



        public int Telefono {
            get => _telefono;
            set => _telefono = value;
        }

        public string Licencia {
            get => _licencia;
            set => _licencia = value;
        }

        public int Valid {
            get => _valid;
            set => _valid = value;
        }

        public bool Enviar() {
            try {
                // The request method and content type come from resource strings. ContentLength is
                // the UTF-8 byte count of the body, not its character count, and it is set before
                // the request stream is opened.
                byte[] body = Encoding.UTF8.GetBytes(BuildRequestBody());
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_ticketAPI);
                request.Method = StringResources.Get(-108805044);
                request.ContentType = StringResources.Get(-108805037);
                request.ContentLength = body.Length;

                using (Stream stream = request.GetRequestStream()) {
                    stream.Write(body, 0, body.Length);
                }

                // GetResponse throws on error status codes, so such replies go to the catch and
                // return false.
                using (Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
                using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8)) {
                    var resultado = reader.ReadToEnd();
                    // When the reply contains the marker, the raw reply text is shown to the user
                    // and no number is stored.
                    if (resultado.Contains(StringResources.Get(-108802882))) {
                        DialogService.ShowMessageWindow(resultado);
                        return false;
                    }
                    // Only a "number" property is read from the JSON reply, and it is stored after
                    // a resource prefix.
                    this.Number = StringResources.Get(-108799141) + JsonConvert.DeserializeAnonymousType(resultado, new { number = string.Empty }).number;
                    // A number equal to this resource value counts as a failure, even though it is
                    // kept in Number.
                    if (this.Number == StringResources.Get(-108804997)) {
                        return false;
                    }
                    return true;
                }
            } catch (Exception ex) {
                AppHelper.LogError(typeof(Incidencia), StringResources.Get(-108805119), ex);
                return false;
            }
        }


        private string BuildRequestBody() {
            // Values are URL-encoded and joined in this fixed order. The phone is sent as 0
            // when the constructor could not parse it.
            string req = StringResources.Get(-108805065) + WebUtility.UrlEncode(this.Nombre) + StringResources.Get(-108805063) + WebUtility.UrlEncode(this.Correo) + StringResources.Get(-108804664) + WebUtility.UrlEncode(this.Problema) + StringResources.Get(-108804647) + WebUtility.UrlEncode(this.Equipo) + StringResources.Get(-108804632) + WebUtility.UrlEncode(this.Version) + StringResources.Get(-108804616) + this.Telefono.ToString() + StringResources.Get(-108804727) + WebUtility.UrlEncode(this.Licencia) + StringResources.Get(-108804698) + this.Valid.ToString();
            return req;
        }
    }
}
