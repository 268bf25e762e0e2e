/*
 * Reads and writes a local SQL Server database file that holds configuration key/value pairs,
 * print services, their page templates with photo rectangles, and paper sizes. The connection
 * string is built once per process from the configured string, with its AttachDbFilename part
 * pointed at AppHelper.DatabasePath. Each instance wraps that string in one SqlConnection, which
 * the query methods open before their statements and close afterwards. Queries are plain strings,
 * with text values passed through EscapeSqlValue. Reads go through ExecuteSqlCommand into an
 * in-memory DataTable and writes go through ExecuteSqlCommandNonReader, and both log and swallow
 * errors, so a failed read yields an empty table. SaveService stores each template twice, once in
 * the paper's orientation and once rotated, and the Select methods rebuild PrintJob and PhotoPage
 * objects from those rows.
 */
using App.Printing;
using IXRIVEX.Auxiliar;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace IXRIVEX.Auxiliar.Controllers
{
    /// <summary>
    /// Each instance creates its own SqlConnection, while the connection string and the default
    /// folder path are static and shared by all instances.
    /// </summary>
    public class LocalBBDDConnection
    {
        internal string connectionString;

        /// <summary>
        /// The static connection string is set during type initialization, before any instance
        /// field, even though it is declared further down. Helpers called from inside another
        /// method reuse this same object and then close it, so its open state is shared across
        /// nested calls.
        /// </summary>
        public SqlConnection connection = new SqlConnection(localConnectionString);

        #region CONSTANTES DE ESQUEMA DE LA BBDD
        /* TABLAS */
        public  const string IXRIVEX_CONFIGURATIONS_TABLE = "IXRIVEX_SYSTEM_CONFIGURATION";
        public  const string IXRIVEX_SERVICE_TABLE = "IXRIVEX_SERVICE";        
        public  const string IXRIVEX_TAMANYO_TABLE = "IXRIVEX_TAMANY";        
        public  const string IXRIVEX_TEMPLATE_TABLE = "IXRIVEX_TEMPLATE";        
        public  const string IXRIVEX_TEMPLATE_RECTANGLE_TABLE = "IXRIVEX_TEMPLATE_RECTANGLE";        
        /* CAMPOS */
        public const string NOMBRE = "Nombre";
        /// <summary>
        /// These column names are passed to GetDataRowValue by the readers below, so renaming a
        /// column means changing its constant here.
        /// </summary>
        public const string ZONE= "Zone";
        public const string ORIENTACION= "Orientacion";   
        public const string X= "X";   
        public const string Y = "Y";   
        public const string WIDTH= "Width";   
        public const string HEIGHT= "Height";   
        public const string ID_SERVICIO= "Id_Servicio";
        public const string ID_TEMPLATE= "Id_Template";   
        public const string TIPO= "Tipo";   
        public const string ZONA= "Zona";   
        public const string DESTINO= "Destino";   
        public const string TAMANYO = "Tamanyo";
        public const string PAPEL = "Papel";
        /// <summary>
        /// Keys stored in the Clave column of the configuration table; SYSTEM_DATE matches the
        /// literal that SaveSystemDate writes.
        /// </summary>
        public const string SYSTEM_DATE = "SYSTEM_DATE";
        public const string LICENSE_NUMBER = "LICENSE_NUMBER";
        public const string CHECK_NUMBER = "CHECK_NUMBER";
        public const string MODE = "MODE";
        public const string INSTANTANEA_SERVICE = "INSTANT_SERVICE";
        public const string LOTE_SERVICE = "LOTE_SERVICE";
        public const string JOBS = "JOBS";
        public const string WINDOWS_USER = "WINDOWS_USER";
        public const string VERSION = "CURRENT_VERSION";
        public const string GRUPO_ACTUALIZACION = "UPDATE_GROUP";
        public const string EXISTS_NEW_VERSION = "HAS_NEW_VERSION";
        public const string NEW_IXRIVEX_VERSION = "NEW_VERSION";
        public const string DEFAULT_FOLDER_PATH = "DEFAULT_FOLDER_PATH";
        public const string DAYS_JOBS_SAVE = "DAYS_JOBS_SAVE";
        public const string DAYS_LOGS_SAVE = "DAYS_LOGS_SAVE";
        public const string DEFAULT_UPDATE = "DEFAULT_UPDATE";
        public const string LANGUAGE = "LANGUAGE";
        public const string LAST_PUBLI_SEEN = "LAST_PUBLI_SEEN";

        /* VALORES */
        public const int VALUE_DAYS_JOBS_SAVE = 15;
        public const int VALUE_DAYS_LOGS_SAVE = 15;
        /// <summary>
        /// Evaluated once by GetDefaultFilePath during type initialization; later changes to the
        /// underlying setting do not update this field.
        /// </summary>
        public static string VALUE_DEFAULT_FOLDER_PATH = GetDefaultFilePath();        
        #endregion

        #region CONECTION PROPERTIES
        /// <summary>
        /// Built once per process by OrganizeConnectionChain from the configured connection string
        /// and AppHelper.DatabasePath.
        /// </summary>
        private static string localConnectionString = OrganizeConnectionChain(AppHelper.DatabasePath, Properties.Settings.GetInstance().local_conection);
        #endregion

        #region STATIC METHODS
        /// <summary>
        /// Devuelve la carpeta donde se almacenarán los datos de trabajo(MODO DE TRABAJO)
        /// </summary>
        static string GetDefaultFilePath()
        {
            string path = String.Empty;
            path = AppSettings.GetInstance().GetValue(StringResources.Get(-108799670));
            // When the stored setting is empty, the current user's name is used instead. For
            // example, an empty setting and user "operator" give "C:/operator/RECURSOS/VIRTUAL".
            path = path != String.Empty ? path : MainWindow.GetCurrentUserName();
            return "C:/" + path + "/RECURSOS/VIRTUAL";
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Rebuilds the connection string component by component. Any component containing
        /// "AttachDbFilename" is replaced by one that points at databasePath, with its forward
        /// slashes turned into backslashes. Example: "Data
        /// Source=server;AttachDbFilename=x.mdf;Integrated Security=True" with "C:/db/app.mdf"
        /// becomes "Data Source=server;AttachDbFilename=C:\db\app.mdf;Integrated Security=True".
        /// When no component matches, the path is not added at all, and the match is
        /// case-sensitive.
        /// </summary>
        private static string OrganizeConnectionChain(string databasePath, string connectionChain)
        {
            string[] components = connectionChain.Split(';');
            string chain = string.Empty;            
            for (int i = 0; i < components.Length; i++)
            {
                string component = components[i];
                if (!component.Contains("AttachDbFilename"))
                {
                    chain += component;
                    // Kept components are rejoined with ';' except after the last one, so a string
                    // without a trailing ';' still has none.
                    chain += i != components.Length - 1 ? ";" : String.Empty;
                }
                else
                {
                    // The replacement always ends in ';', even when it is the last component.
                    chain += "AttachDbFilename=" + databasePath.Replace('/', '\\') + ";";
                }
            }
            return chain;
        }
        #endregion

        #region SELECT METHODS

        /// <summary>
        /// Returns the value of the last row whose Clave matches, or an empty string when none
        /// matches or the query fails. The value column's name comes from the resource table.
        /// </summary>
        public string SelectEntry(string clave)
        {
            string valor;
            string cmd = "SELECT Valor FROM IXRIVEX_SYSTEM_CONFIGURATION WHERE Clave='" + EscapeSqlValue(clave) + "';";
            OpenSqlConnection();
            DataTable table = ExecuteSqlCommand(cmd);
            valor = String.Empty;
            foreach (DataRow row in table.Rows)
            {
                valor = GetDataRowValue(row, StringResources.Get(-108798913));
            }
            CloseSqlConnection();
            return valor;
        }
        
        /// <summary>
        /// True when at least one row has this Clave. A failed query reads as false, because
        /// ExecuteSqlCommand then returns an empty table.
        /// </summary>
        public bool ExistsEntry(string clave)
        {
            string cmd = "SELECT * FROM IXRIVEX_SYSTEM_CONFIGURATION WHERE Clave='" + EscapeSqlValue(clave) + "';";
            OpenSqlConnection();
            bool exists = ExecuteSqlCommand(cmd).Rows.Count > 0;
            CloseSqlConnection();
            return exists;
        }

        internal void InsertConfiguration(string clave, string valor)
        {
            // The INSERT prefix comes from the resource table and is completed here with the
            // escaped key and value, which closes the values list.
            string cmd = StringResources.Get(-108798525) + EscapeSqlValue(clave) + "','" + EscapeSqlValue(valor) + "');";
            OpenSqlConnection();
            ExecuteSqlCommandNonReader(cmd);
            CloseSqlConnection();
        }

        internal void UpdateConfiguration(string clave, string valor)
        {
            string cmd = StringResources.Get(-108798568) + EscapeSqlValue(valor) + StringResources.Get(-108798638) + EscapeSqlValue(clave) + "';";
            OpenSqlConnection();
            ExecuteSqlCommandNonReader(cmd);
            CloseSqlConnection();
        }

        /// <summary>
        /// Checks first, then inserts or updates. The existence check and the write run in separate
        /// open/close cycles, so an insert happens whenever ExistsEntry saw no row, including when
        /// its query failed.
        /// </summary>
        public void SaveConfigurationData(string clave, string valor)
        {
            if (!ExistsEntry(clave))
                InsertConfiguration(clave, valor);
            else
                UpdateConfiguration(clave, valor);
        }

        /// <summary>
        /// Writes today's date as yyyy-MM-dd only when no SYSTEM_DATE row exists yet, so later
        /// calls keep the first recorded date.
        /// </summary>
        public void SaveSystemDate()
        {
            OpenSqlConnection();
            if(ExecuteSqlCommand("SELECT * FROM IXRIVEX_SYSTEM_CONFIGURATION WHERE Clave='SYSTEM_DATE'").Rows.Count == 0)
                ExecuteSqlCommandNonReader("INSERT INTO IXRIVEX_SYSTEM_CONFIGURATION (Clave, Valor) values('SYSTEM_DATE', '" + DateTime.Now.ToString("yyyy-MM-dd") + "');");
            CloseSqlConnection();
        }

        public void SetDemo(bool demo)
        {
            if (demo)
                SaveConfigurationData("", StringResources.Get(-108798290));
            else
                SaveConfigurationData("", "");
        }

        /// <summary>
        /// Saves each entry on its own through SaveConfigurationData. Keys must be strings or the
        /// foreach cast throws InvalidCastException, and a null value throws on ToString.
        /// </summary>
        internal void SaveConfigurations(Hashtable table)
        {
            foreach (string key in table.Keys)
                SaveConfigurationData(key, table[key].ToString());
        }

        /// <summary>
        /// In Add mode, inserts the service row and then, for every instant and batch template, a
        /// template row in the paper's orientation plus a rotated twin with width and height
        /// swapped, each followed by both rectangle sets. In Edit mode, updates the service row and
        /// rescales only the templates whose landscape flag matches the paper, rewriting their
        /// stored sizes and rectangles. Any other mode only opens and closes the connection.
        /// </summary>
        public void SaveService(PrintJob service, DialogMode mode)
        {
            string templateInsert = StringResources.Get(-108798394);
            string rectangleInsert = StringResources.Get(-108798439);
            // Printer paper is looked up only for the Impresora device kind. For other kinds, the
            // job's own paper size is used directly, without MeasureConverter.
            PaperSizeInfo printerPaper = service.GetDeviceKind().Equals(DeviceKind.Impresora) ? PaperCatalog.GetPrinter(service.GetDestination()) : null;
            double paperWidth = printerPaper != null ? MeasureConverter.HundredthsInchToMm(printerPaper.GetPaperSize().Width) : service.GetPaperSize().Width();
            double paperHeight = printerPaper != null ? MeasureConverter.HundredthsInchToMm(printerPaper.GetPaperSize().Height) : service.GetPaperSize().Height();
            // The paper counts as landscape when it is wider than it is tall, and as portrait
            // otherwise, including when the sides are equal.
            string orientacion = paperWidth > paperHeight ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
            OpenSqlConnection();
            // Stays empty until the service row is read back by name; every later template insert
            // and lookup uses it.
            string serviceId = string.Empty;
            switch (mode)
            {
                case DialogMode.Add:
                    ExecuteSqlCommandNonReader(StringResources.Get(-108797965) + EscapeSqlValue(service.GetName()) + "','" + EscapeSqlValue(service.GetPrinterName())
                        + "','" + AppHelper.StringType(service.GetMode()) + "','" + EscapeSqlValue(service.GetDestination()) + "','" + EscapeSqlValue(service.GetPaperSize().SizeText()) + "','" + service.GetPaperName() + "');");
                    // The new service's Id is read back by name. If several rows share the name,
                    // the last row returned wins, and if the insert failed the Id stays empty.
                    foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SERVICE WHERE Nombre='" + EscapeSqlValue(service.GetName()) + "';").Rows)
                    {
                        serviceId = GetDataRowValue(row, "Id");
                    }
                    //Insertar rectangulos por plantillas de 1er papel
                    foreach (PhotoPage template in service.GetInstantTemplates().Values)
                    {
                        // Each template starts again from the paper's own orientation.
                        orientacion = paperWidth > paperHeight ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        // The first copy takes the paper's own width and height with origin 0,0.
                        // Example: a 152 x 102 paper gives a landscape-keyed template of 152 x 102
                        // here and a portrait-keyed twin of 102 x 152 below.
                        ExecuteSqlCommandNonReader(templateInsert + StringResources.Get(-108798189) + EscapeSqlValue(template.GetSubtitle()) + "','" + AppHelper.StringType(service.GetMode()) + "','" +
                            orientacion + "','" + 0 + "','" + 0 + "','" + paperWidth + "','" + paperHeight + "','" + serviceId + "');");
                        string templateId = string.Empty;
                        string rotatedTemplateId = string.Empty;
                        // The Id is looked up by the subtitle, orientation and service Id just
                        // inserted; when no row comes back, templateId stays empty.
                        foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108801829) + orientacion + StringResources.Get(-108801797) + serviceId + "';").Rows)
                        {
                            templateId = GetDataRowValue(row, "Id");
                        }
                        //Invertir orientación
                        orientacion = orientacion.Equals(SettingKeys.PortraitKey) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        // The twin goes in under the flipped orientation with the sides swapped,
                        // so the lookup that follows finds it separately from the first copy.
                        ExecuteSqlCommandNonReader(templateInsert + StringResources.Get(-108798189) + EscapeSqlValue(template.GetSubtitle()) + "','" + AppHelper.StringType(service.GetMode()) + "','" +
                            orientacion + "','" + 0 + "','" + 0 + "','" + paperHeight + "','" + paperWidth + "','" + serviceId + "');");
                        foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108801829) + orientacion + StringResources.Get(-108801797) + serviceId + "';").Rows)
                        {
                            rotatedTemplateId = GetDataRowValue(row, "Id");
                        }
                        //Insertar rectangulos de la plantilla de 1er Papel en su duplicada
                        foreach (ProductSpec rectangle in template.GetPhotos())
                        {
                            // Bounds are scaled once per rectangle, and the twin stores them with
                            // x/y and width/height swapped. Example: {10, 20, 50, 30} is saved as
                            // 10,20,50,30 on the first template and as 20,10,30,50 on the twin.
                            double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                            ExecuteSqlCommandNonReader(rectangleInsert + StringResources.Get(-108798189) + rectangle.Number() + "','" + templateId + "','" +
                                    rectValues[0] + "','" + rectValues[1] + "','" + rectValues[2] + "','" + rectValues[3] + "');");
                            ExecuteSqlCommandNonReader(rectangleInsert + StringResources.Get(-108798189) + rectangle.Number() + "','" + rotatedTemplateId + "','" +
                                    rectValues[1] + "','" + rectValues[0] + "','" + rectValues[3] + "','" + rectValues[2] + "');");
                        }
                    }
                    //Insertar rectangulos por plantillas de 2o papel
                    foreach (PhotoPage template in service.GetBatchTemplates().Values)
                    {
                        // Same steps as the instant loop above, applied to the batch templates,
                        // again starting from the paper's orientation because the previous
                        // iteration left it flipped.
                        orientacion = paperWidth > paperHeight ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        ExecuteSqlCommandNonReader(templateInsert + StringResources.Get(-108798189) + EscapeSqlValue(template.GetSubtitle()) + "','" + AppHelper.StringType(service.GetMode()) + "','" +
                            orientacion + "','" + 0 + "','" + 0 + "','" + paperWidth + "','" + paperHeight + "','" + serviceId + "');");
                        string templateId = string.Empty;
                        string rotatedTemplateId = string.Empty;
                        foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108801829) + orientacion + StringResources.Get(-108801797) + serviceId + "';").Rows)
                        {
                            templateId = GetDataRowValue(row, "Id");
                        }
                        //Invertir orientación
                        orientacion = orientacion.Equals(SettingKeys.PortraitKey) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        ExecuteSqlCommandNonReader(templateInsert + StringResources.Get(-108798189) + EscapeSqlValue(template.GetSubtitle()) + "','" + AppHelper.StringType(service.GetMode()) + "','" +
                            orientacion + "','" + 0 + "','" + 0 + "','" + paperHeight + "','" + paperWidth + "','" + serviceId + "');");
                        foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108801829) + orientacion + StringResources.Get(-108801797) + serviceId + "';").Rows)
                        {
                            rotatedTemplateId = GetDataRowValue(row, "Id");
                        }
                        //Insertar rectangulos de la plantilla de 2o Papel en su duplicada
                        foreach (ProductSpec rectangle in template.GetPhotos())
                        {
                            double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                            ExecuteSqlCommandNonReader(rectangleInsert + StringResources.Get(-108798189) + rectangle.Number() + "','" + templateId + "','" +
                                    rectValues[0] + "','" + rectValues[1] + "','" + rectValues[2] + "','" + rectValues[3] + "');");
                            ExecuteSqlCommandNonReader(rectangleInsert + StringResources.Get(-108798189) + rectangle.Number() + "','" + rotatedTemplateId + "','" +
                                    rectValues[1] + "','" + rectValues[0] + "','" + rectValues[3] + "','" + rectValues[2] + "');");
                        }
                    }
                    break;
                
                case DialogMode.Edit:
                    // The service row is updated by name, with the destination, size text and
                    // paper name spliced between resource fragments. The Id is then read back the
                    // same way as in Add.
                    ExecuteSqlCommandNonReader(StringResources.Get(-108801893) + EscapeSqlValue(service.GetDestination()) + StringResources.Get(-108801970) + EscapeSqlValue(service.GetPaperSize().SizeText()) + 
                        StringResources.Get(-108801957) + service.GetPaperName() + StringResources.Get(-108801930) + EscapeSqlValue(service.GetName()) + "';");
                    //Recuperar id del servicio
                    foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SERVICE WHERE Nombre='" + EscapeSqlValue(service.GetName()) + "';").Rows)
                    {
                        serviceId = GetDataRowValue(row, "Id");
                    }
                    //Redimensionar plantillas instantáneas
                    foreach (PhotoPage template in service.GetInstantTemplates().Values)
                    {
                        // Only templates whose landscape flag maps to the paper's current orientation
                        // are resized. The others are left as stored.
                        string templateOrientation = template.GetIsLandscape() ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        if (templateOrientation.Equals(orientacion))
                        {
                            string templateId = string.Empty;
                            string rotatedTemplateId = string.Empty;
                            // Two lookups with different filter fragments fill templateId and
                            // rotatedTemplateId; when either finds no row, its Id stays empty.
                            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108802038) + serviceId + StringResources.Get(-108801829) + templateOrientation + "';").Rows)
                            {
                                templateId = GetDataRowValue(row, "Id");
                            }
                            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108802038) + serviceId + StringResources.Get(-108802005) + orientacion + "';").Rows)
                            {
                                rotatedTemplateId = GetDataRowValue(row, "Id");
                            }
                            // The stored template takes the paper's sides as they are and the
                            // other Id takes them swapped. SaveTemplate closes the shared
                            // connection on return. Later reads still work because
                            // SqlDataAdapter.Fill opens a closed connection itself, and later
                            // writes go through helpers that reopen it.
                            SaveTemplate(paperWidth, paperHeight, templateId);
                            SaveTemplate(paperHeight, paperWidth, rotatedTemplateId);
                            // The rectangles are stored under the template's Id and read once, so the
                            // rotated twin is scaled from the same values.
                            List<ProductSpec> rectangles = SelectTemplateRectanglesByTemplate(templateId);
                            foreach (ProductSpec rectangle in rectangles)
                            {
                                // Each rectangle is rescaled for the new paper using the
                                // template's cell sizes, then written back by its number.
                                double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                                SaveRectangle(rectValues[0], rectValues[1], rectValues[2], rectValues[3], templateId, rectangle.Number());
                            }
                            foreach (ProductSpec rectangle in rectangles)
                            {
                                double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                                // The rotated twin's rectangle of the same number takes the values
                                // with the axes swapped.
                                SaveRectangle(rectValues[1], rectValues[0], rectValues[3], rectValues[2], rotatedTemplateId, rectangle.Number());
                            }
                        }
                    }
                    //Redimensionar plantillas por lote 
                    foreach (PhotoPage template in service.GetBatchTemplates().Values)
                    {
                        // Same resize steps as for the instant templates above, applied to the
                        // batch templates.
                        string templateOrientation = template.GetIsLandscape() ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                        if (templateOrientation.Equals(orientacion))
                        {
                            string templateId = string.Empty;
                            string rotatedTemplateId = string.Empty;
                            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108802038) + serviceId + StringResources.Get(-108801829) + templateOrientation + "';").Rows)
                            {
                                templateId = GetDataRowValue(row, "Id");
                            }
                            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM template WHERE name='" + EscapeSqlValue(template.GetSubtitle()) + StringResources.Get(-108802038) + serviceId + StringResources.Get(-108802005) + orientacion + "';").Rows)
                            {
                                rotatedTemplateId = GetDataRowValue(row, "Id");
                            }
                            SaveTemplate(paperWidth, paperHeight, templateId);
                            SaveTemplate(paperHeight, paperWidth, rotatedTemplateId);
                            List<ProductSpec> rectangles = SelectTemplateRectanglesByTemplate(templateId);
                            foreach (ProductSpec rectangle in rectangles)
                            {
                                double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                                SaveRectangle(rectValues[0], rectValues[1], rectValues[2], rectValues[3], templateId, rectangle.Number());
                            }
                            foreach (ProductSpec rectangle in rectangles)
                            {
                                double[] rectValues = MeasureConverter.ScaleBoundsRotated(paperWidth > paperHeight, rectangle, paperWidth, paperHeight, template.GetCellWidth(), template.GetCellHeight());
                                SaveRectangle(rectValues[1], rectValues[0], rectValues[3], rectValues[2], rotatedTemplateId, rectangle.Number());
                            }
                        }
                    }
                    break;
            }
            // Closes the connection opened above when nothing nested has closed it yet, as in Add
            // mode or when no template matched in Edit mode.
            CloseSqlConnection();
        }
        
        /// <summary>
        /// Inserts only when no template row has this Nombre yet, so a repeated call with the same
        /// name leaves the existing row as it is, even when its sizes differ.
        /// </summary>
        internal void InsertTemplateIfMissing(string nombre, string width, string height, string tipo, string tamanyo, string orientacion, PrintMode type)
        {
            OpenSqlConnection();
            if (ExecuteSqlCommand("SELECT * FROM template WHERE Nombre='" + EscapeSqlValue(nombre) + "';").Rows.Count < 1)
            {
                ExecuteSqlCommandNonReader("INSERT INTO template(Nombre, Zone, Orientacion, Width, Height, Tipo, Tamanyo) values('" + EscapeSqlValue(nombre) + "','" + AppHelper.StringType(type) + "','" + EscapeSqlValue(orientacion) + "','" + EscapeSqlValue(width) + "','" + EscapeSqlValue(height) + "','" + EscapeSqlValue(tipo) + "','" + EscapeSqlValue(tamanyo)+"');");
            }
            CloseSqlConnection();
        }

        /// <summary>
        /// Overwrites Width and Height of the template row with this Id. It opens and closes the
        /// shared connection itself, so it also closes a connection a caller had opened.
        /// </summary>
        private void SaveTemplate(double width, double height, string id_template)
        {
            string query = "UPDATE template SET Width='{0}', Height='{1}' WHERE Id='{2}';";
            OpenSqlConnection();
            ExecuteSqlCommandNonReader(string.Format(query, width, height, id_template));
            CloseSqlConnection();
        }

        /// <summary>
        /// Checks Nombre_Template against the given name and inserts the row only when nothing
        /// matches.
        /// </summary>
        internal void InsertRectangleIfMissing(string nombre, string x, string y, string width, string height, string id_template)
        {
            OpenSqlConnection();
            if (ExecuteSqlCommand("SELECT * FROM RECTANGLES WHERE Nombre_Template='" + EscapeSqlValue(nombre) + "';").Rows.Count < 1)
            {
                ExecuteSqlCommandNonReader(StringResources.Get(-108801306) + EscapeSqlValue(nombre) + "','" + EscapeSqlValue(id_template) + "','" + EscapeSqlValue(x) + "','" + EscapeSqlValue(y) + "','" + EscapeSqlValue(width) + "','" + EscapeSqlValue(height) + "');");
            }
            CloseSqlConnection();
        }
        
        /// <summary>
        /// Placeholders {4} and {5} take id_template and id_rectangle, so the arguments stay in
        /// parameter order while the WHERE clause lists the rectangle number first. Only the
        /// rectangle with both this number and this template Id is updated.
        /// </summary>
        private void SaveRectangle(double x, double y, double width, double height, string id_template, int id_rectangle)
        {
            string query = "UPDATE template_rectangle SET X='{0}', Y='{1}', Width='{2}', Height='{3}' WHERE Id='{5}' AND Id_Template='{4}';";
            OpenSqlConnection();
            ExecuteSqlCommandNonReader(string.Format(query, x, y, width, height, id_template, id_rectangle));
            CloseSqlConnection();
        }

        /// <summary>
        /// Adds the size only when SelectSizeByName finds no row with the same text. Otherwise the
        /// stored row is left as it is and numbered dialog 18 is shown.
        /// </summary>
        public void SaveDefaultSize(PrintSize defaultSize)
        {
            if (SelectSizeByName(defaultSize.SizeText()) == null)
            {
                OpenSqlConnection();
                string query = "INSERT INTO tamanyo (Nombre, Width, Height) values('" + EscapeSqlValue(defaultSize.SizeText()) + "','" + defaultSize.Width().ToString() + "','" + defaultSize.Height().ToString() + "');";
                ExecuteSqlCommandNonReader(query);
                CloseSqlConnection();
            }
            else
                DialogService.ShowNumberedDialog(18);
        }

        /// <summary>
        /// Same lookup as SelectEntry: the last matching row wins, and no match or a failed query
        /// gives an empty string.
        /// </summary>
        public string SelectConfigurationData(string Clave)
        {
            String valor = string.Empty;
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SYSTEM_CONFIGURATION WHERE Clave='" + EscapeSqlValue(Clave) + "';").Rows)
            {
                valor = GetDataRowValue(row, StringResources.Get(-108798913));
            }
            CloseSqlConnection();
            return valor;
        }
        
        public bool IsActive()
        {
            return "" == SelectConfigurationData("");
        }

        public bool IsDemo()
        {
            return !IsActive();
        }

        /// <summary>
        /// Builds a PrintJob from each row that matches both name and type, so with several matches
        /// the last one wins and with none the result is null. Tipo equal to "lote" in any letter
        /// case maps to Lote, and anything else maps to Instantanea. Zona "registr" maps to
        /// Registrada, and anything else, including empty, maps to Autoalimentador. Example: Tipo
        /// "LOTE" gives Lote and Tipo "Instant" gives Instantanea.
        /// </summary>
        public PrintJob SelectService(string selected, string jobtype)
        {
            PrintJob service = null;
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SERVICE WHERE Nombre='" + EscapeSqlValue(selected) + "' AND Tipo='" + EscapeSqlValue(jobtype) + "';").Rows)
            {
                PrintMode type = GetDataRowValue(row, TIPO).ToLower().Equals("lote") ? PrintMode.Lote : PrintMode.Instantanea;
                DeviceKind zone = GetDataRowValue(row, ZONA).ToLower().Equals("registr") ? DeviceKind.Registrada : DeviceKind.Autoalimentador;
                service = new PrintJob(GetDataRowValue(row, NOMBRE), GetDataRowValue(row, NOMBRE), type, zone, GetDataRowValue(row, DESTINO), GetDataRowValue(row, ORIENTACION), string.Empty, new PrintSize(GetDataRowValue(row, TAMANYO)), null, MeasureUnit.Millimeters);
                // Templates of both modes are loaded by the service row's Id. The nested call
                // closes the shared connection, but the outer rows are already in the DataTable,
                // so the loop carries on.
                service.SetInstantTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Instantanea));
                service.SetBatchTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Lote));
                // Only this method sorts the loaded templates; the two Hashtable readers below
                // leave them in load order.
                service.SortInstant();
                service.SortBatch();
            }
            CloseSqlConnection();
            return service;
        }
        
        /// <summary>
        /// Filters rows on Tipo using AppHelper.StringType of the given mode, and keys the result
        /// by service name. Two rows with the same name make Hashtable.Add throw ArgumentException.
        /// </summary>
        public System.Collections.Hashtable SelectServicesByZone(PrintMode type)
        {
            PrintJob service;
            System.Collections.Hashtable table = new System.Collections.Hashtable();
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SERVICE WHERE Tipo='" + AppHelper.StringType(type) + "';").Rows)
            {
                PrintMode servicetype = GetDataRowValue(row, TIPO).ToLower().Equals("lote") ? PrintMode.Lote : PrintMode.Instantanea;
                DeviceKind zone = GetDataRowValue(row, ZONA).ToLower().Equals("registr") ? DeviceKind.Registrada : DeviceKind.Autoalimentador;
                service = new PrintJob(GetDataRowValue(row, NOMBRE), GetDataRowValue(row, NOMBRE), servicetype, zone, GetDataRowValue(row, DESTINO), GetDataRowValue(row, ORIENTACION), string.Empty, new PrintSize(GetDataRowValue(row, TAMANYO)), null, MeasureUnit.Millimeters);
                service.SetInstantTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Instantanea));
                service.SetBatchTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Lote));
                table.Add(service.GetName(), service);
            }
            CloseSqlConnection();
            return table;
        }

        /// <summary>
        /// Same row mapping and keying as SelectServicesByZone, applied to every service row.
        /// </summary>
        public System.Collections.Hashtable SelectAllServices()
        {
            PrintJob service;
            System.Collections.Hashtable table = new System.Collections.Hashtable();
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM IXRIVEX_SERVICE;").Rows)
            {
                PrintMode type = GetDataRowValue(row, TIPO).ToLower().Equals("lote") ? PrintMode.Lote : PrintMode.Instantanea;
                DeviceKind zone = GetDataRowValue(row, ZONA).ToLower().Equals("registr") ? DeviceKind.Registrada : DeviceKind.Autoalimentador;
                service = new PrintJob(GetDataRowValue(row, NOMBRE), GetDataRowValue(row, NOMBRE), type, zone, GetDataRowValue(row, DESTINO), GetDataRowValue(row, ORIENTACION), string.Empty, new PrintSize(GetDataRowValue(row, TAMANYO)), null, MeasureUnit.Millimeters);
                service.SetInstantTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Instantanea));
                service.SetBatchTemplates(SelectTemplateByService(GetDataRowValue(row, "Id"), PrintMode.Lote));
                table.Add(service.GetName(), service);
            }
            CloseSqlConnection();
            return table;
        }

        /// <summary>
        /// Callers in this class pass the service row's Id as nombre, which is matched against
        /// Nombre_Servicio. Width and Height go through Double.Parse, which throws on empty or
        /// non-numeric text, and nothing here catches the exception.
        /// </summary>
        public System.Collections.Hashtable SelectTemplateByService(string nombre, PrintMode type)
        {
            PhotoPage template;
            System.Collections.Hashtable table = new System.Collections.Hashtable();           
            OpenSqlConnection();
            foreach (DataRow templateRow in ExecuteSqlCommand("SELECT * FROM template WHERE Nombre_Servicio='" + EscapeSqlValue(nombre) + "';").Rows)
            {
                // Any stored orientation other than the landscape key is read as portrait.
                string orientacion = GetDataRowValue(templateRow, ORIENTACION).Equals(SettingKeys.LandscapeKey) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                template = new PhotoPage(GetDataRowValue(templateRow, NOMBRE), Double.Parse(GetDataRowValue(templateRow, WIDTH)), Double.Parse(GetDataRowValue(templateRow, HEIGHT)), orientacion, SelectTemplateRectanglesByTemplate(GetDataRowValue(templateRow, "Id")), type);                
                // Templates are keyed by caption plus landscape flag, e.g. "10x15True". This lets the
                // same caption appear once in each orientation; a third duplicate throws.
                table.Add(template.GetCaption() + template.GetIsLandscape().ToString(), template);
            }
            CloseSqlConnection();
            return table;
        }
        
        /// <summary>
        /// Each rectangle's number is the text after the last '_' in its Nombre: "Foto_3" gives 3,
        /// and a name without '_' is parsed whole. int.Parse throws when that text is not a whole
        /// number, and the parsed number is passed twice to ProductSpec.
        /// </summary>
        public List<ProductSpec> SelectTemplateRectanglesByTemplate(string id)
        {
            List<ProductSpec> rectangles = new List<ProductSpec>();
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM RECTANGLES WHERE Id_Template='" + EscapeSqlValue(id) + "';").Rows)
            {
                string index = GetDataRowValue(row, NOMBRE).Split('_').Last();
                string x = GetDataRowValue(row, WIDTH);
                string y = GetDataRowValue(row, HEIGHT);
                string width = GetDataRowValue(row, X);
                string height = GetDataRowValue(row, Y);
                rectangles.Add(new ProductSpec(int.Parse(index), string.Empty, false ,int.Parse(index), Double.Parse(x), Double.Parse(y), Double.Parse(width), Double.Parse(height)));
            }
            CloseSqlConnection();
            return rectangles;
        }

        /// <summary>
        /// Loads the templates whose Tipo equals the enum member name of type, for example "Lote".
        /// Entries are keyed the same way as in SelectTemplateByService, so a repeated caption and
        /// orientation makes Hashtable.Add throw.
        /// </summary>
        public Hashtable SelectDefaultTemplates(PrintMode type)
        {
            PhotoPage template;
            Hashtable table = new Hashtable();
            OpenSqlConnection();
            foreach (DataRow templateRow in ExecuteSqlCommand("SELECT * FROM template WHERE Tipo='" + type.ToString() + "';").Rows)
            {
                string orientacion = GetDataRowValue(templateRow, ORIENTACION).Equals(SettingKeys.LandscapeKey) ? SettingKeys.LandscapeKey : SettingKeys.PortraitKey;
                template = new PhotoPage(GetDataRowValue(templateRow, NOMBRE), Double.Parse(GetDataRowValue(templateRow, WIDTH)), Double.Parse(GetDataRowValue(templateRow, HEIGHT)), orientacion, SelectTemplateRectanglesByTemplate(GetDataRowValue(templateRow, NOMBRE)), type);
                table.Add(template.GetCaption() + template.GetIsLandscape().ToString(), template);
            }
            CloseSqlConnection();
            return table;
        }

        /// <summary>
        /// Each size is rebuilt from its Nombre text only; the Width and Height columns are not
        /// read here.
        /// </summary>
        public List<PrintSize> SelectSizes()
        {
            List<PrintSize> sizes = new List<PrintSize>();
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand("SELECT * FROM tamanyo;").Rows)
            {
                sizes.Add(new PrintSize(GetDataRowValue(row, NOMBRE)));
            }
            CloseSqlConnection();
            return sizes;
        }

        /// <summary>
        /// Returns null when no row has this name, and the last match when several do.
        /// SaveDefaultSize relies on the null to decide whether to insert.
        /// </summary>
        internal PrintSize SelectSizeByName(string size)
        {
            PrintSize foundSize = null;
            OpenSqlConnection();
            foreach (DataRow row in ExecuteSqlCommand($"SELECT * FROM tamanyo WHERE {NOMBRE}='" + EscapeSqlValue(size) + "';").Rows)
            {
                foundSize = new PrintSize(GetDataRowValue(row, NOMBRE));
            }
            CloseSqlConnection();
            return foundSize;
        }     
        #endregion        

        #region DELETE METHODS
        /// <summary>
        /// Uses ExecuteNonReaderQuery, which neither logs nor catches, so a failed delete throws to
        /// the caller.
        /// </summary>
        internal void DeleteService(PrintJob service)
        {
            OpenSqlConnection();
            ExecuteNonReaderQuery("DELETE FROM IXRIVEX_SERVICE WHERE Nombre='" + EscapeSqlValue(service.GetName()) + "';");
            CloseSqlConnection();
        }

        #endregion
        #region AUX METHODS
        /// <summary>
        /// Returns true only when this call opened the connection; an already open connection and a
        /// failed Open both give false. Open failures are swallowed, so the following query is
        /// where the error gets logged.
        /// </summary>
        private bool OpenSqlConnection()
        {
            bool isOpen = false;
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                    isOpen = true;
                }
            }
            catch (Exception) { }
            return isOpen;
        }

        /// <summary>
        /// Closes whenever the connection is open, no matter which method opened it, so a nested
        /// helper also ends the outer method's session.
        /// </summary>
        private bool CloseSqlConnection()
        {
            bool isClosed = false;
            try
            {
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                    isClosed = true;
                }
            }
            catch (Exception) { }
            return isClosed;
        }

        /// <summary>
        /// Logs the query first, then fills a new table. On failure, the error is logged with the
        /// query and the table is still returned, so callers see no rows rather than an exception.
        /// SqlDataAdapter.Fill opens a closed connection for the fill and closes it again.
        /// </summary>
        private DataTable ExecuteSqlCommand(string query)
        {
            AppHelper.LogInfo(typeof(LocalBBDDConnection).ToString() + "_" + query, this);
            DataTable table = new DataTable();
            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter(query, connection);
                adapter.Fill(table);
            }
            catch (Exception e)
            {
                AppHelper.LogError(this, "SqlRecord_" + query, e);
            }
            return table;
        }

        /// <summary>
        /// ExecuteNonQuery needs an open connection, unlike Fill. Any error, including a closed
        /// connection, is logged and swallowed, so callers cannot tell a failed write from a
        /// successful one.
        /// </summary>
        private void ExecuteSqlCommandNonReader(string query)
        {
            AppHelper.LogInfo(typeof(LocalBBDDConnection).ToString() + "_" + query, this);
            try
            {
                SqlCommand command = new SqlCommand(query, connection);
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                AppHelper.LogError(this, "SqlRecord_" + query, e);
            }
        }

        private void ExecuteNonReaderQuery(string query)
        {
            SqlCommand command = new SqlCommand(query, connection);
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// A DBNull value comes back as an empty string, and a column name missing from the row
        /// throws ArgumentException.
        /// </summary>
        private string GetDataRowValue(DataRow row, string column)
        {
            // Every value read back is trimmed; a stored name such as "Ana's" comes back as it is.
            return row[column].ToString().Trim();
        }

        /// <summary>
        /// Doubles every single quote, so 10'x15 becomes 10''x15 inside the '...' literals built
        /// above. A null value returns null, which string concatenation treats as empty.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }
        #endregion
    }
}
