/*
 * Reads records from a local MySQL database and exchanges requests with a remote HTTP service.
 * Query methods share one connection, command and reader: each opens the connection, runs a
 * select, reads rows, and closes reader and connection on both success and failure. Request
 * methods build a URL from baseUrl, an endpoint suffix and parameter names, encode most values
 * with UrlEncoder, and download the reply with WebClient. The reply is checked for a response or
 * error marker before any JSON is read, and validation and enablement replies write values into
 * the shared AppSettings.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using IXRIVEX.Auxiliar.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;

public sealed class ServiceClient
{
    #region Textos del servicio
    /// <summary>
    /// All service texts are looked up once from StringResources when the type initializes.
    /// Arguments and responses are compared against them, so a caller must pass these same strings
    /// for an action or element to match.
    /// </summary>
    private static readonly string RowSeparator = StringResources.Get(-108803527);
    private static readonly string RecordsQuery = StringResources.Get(-108803101);
    private static readonly string RecordsTimeSlots = StringResources.Get(-108803076);
    private static readonly string RecordsValues = StringResources.Get(-108803188);
    private static readonly string RecordsError = StringResources.Get(-108803170);

    private static readonly string ActionActive = StringResources.Get(-108803263);
    private static readonly string ActionValidate = StringResources.Get(-108803287);
    private static readonly string ActionRegistration = StringResources.Get(-108802863);
    private static readonly string ActionRequest = StringResources.Get(-108802866);
    private static readonly string ActionEnabled = StringResources.Get(-108802847);
    private static readonly string UpdateFirst = StringResources.Get(-108803320);
    private static readonly string UpdateSecond = StringResources.Get(-108803303);

    private static readonly string ElementFirst = StringResources.Get(-108803243);
    private static readonly string ElementSecond = StringResources.Get(-108803230);
    private static readonly string ElementThird = StringResources.Get(-108803201);

    private static readonly string Success = StringResources.Get(-108803269);
    private static readonly string Failure = StringResources.Get(-108799550);

    private static readonly string SettingVersion = StringResources.Get(-108799530);
    private static readonly string SettingNewer = StringResources.Get(-108799960);
    private static readonly string SettingLatest = StringResources.Get(-108799628);
    private static readonly string SettingPeriods = StringResources.Get(-108799655);
    private static readonly string DefaultPeriods = StringResources.Get(-108802966);

    private static readonly string UrlQuery = StringResources.Get(-108802824);
    private static readonly string UrlAction = StringResources.Get(-108802944);
    private static readonly string UrlValue = StringResources.Get(-108802935);
    private static readonly string UrlCode = StringResources.Get(-108802913);
    private static readonly string UrlNumber = StringResources.Get(-108802907);
    private static readonly string UrlRaw = StringResources.Get(-108802901);
    private static readonly string UrlRawSecond = StringResources.Get(-108803041);
    private static readonly string UrlExtra = StringResources.Get(-108803038);

    /// <summary>
    /// A reply containing ResponseMarker is shown to the user as is, and one containing ErrorMarker
    /// is parsed for an error field. Both checks run before any other parsing.
    /// </summary>
    private static readonly string ResponseMarker = StringResources.Get(-108802882);
    private static readonly string ErrorMarker = StringResources.Get(-108800155);
    private static readonly string SkipCount = StringResources.Get(-108802995);
    private static readonly string ErrorTitle = StringResources.Get(-108802987);
    private static readonly string ErrorSeparator = StringResources.Get(-108802970);
    private static readonly string RequestFailed = StringResources.Get(-108802958);
    #endregion

    #region Getters && Setters
    private string _Server;
    private string _UserID;
    private string _password;
    private string _DatabaseName;
    private string _Port;
    /// <summary>
    /// Shared by every query method. RunSelectCommand replaces _command and _reader, so one query
    /// must finish reading and close before another starts on the same instance.
    /// </summary>
    private MySqlConnection _connection;
    private MySqlCommand _command;
    private MySqlDataReader _reader;
    private LocalBBDDConnection cLocalbbdd;
    /// <summary>
    /// Singleton settings store. Response handling writes the periods, newer-flag and
    /// latest-version values here and saves after each change.
    /// </summary>
    private AppSettings settings = AppSettings.GetInstance();
    /// <summary>
    /// Instance initializers run after the static baseUrl has been set, so each endpoint is baseUrl
    /// plus its own suffix, fixed when the client is created.
    /// </summary>
    private readonly string serviceUrl = string.Concat(baseUrl, StringResources.Get(-108803688));
    private readonly string updateUrl = string.Concat(baseUrl, StringResources.Get(-108803653));
    private readonly string checkUrl = string.Concat(baseUrl, StringResources.Get(-108803749));
    private readonly string encodingKey = StringResources.Get(-108803717);

    /// <summary>
    /// Copied from MainWindow.DefaultLabel once, when the type initializes; later changes to that
    /// value don't reach the endpoint URLs.
    /// </summary>
    private static string baseUrl = App.Printing.MainWindow.DefaultLabel;

    private string Server
    {
        get { return _Server; }
        set { _Server = value; }
    }

    private string UserID
    {
        get { return _UserID; }
        set { _UserID = value; }
    }

    private string Password
    {
        get { return _password; }
        set { _password = value; }
    }

    private string DatabaseName
    {
        get { return _DatabaseName; }
        set { _DatabaseName = value; }
    }

    private string Port
    {
        get { return _Port; }
        set { _Port = value; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor de la clase ServiceClient
    /// </summary>
    public ServiceClient()
    {
        Server = "localhost";
        UserID = "advicer";
        Password = "";
        DatabaseName = "advicer";
        Port = "3306";
        string connectionString;
        connectionString = "SERVER=" + Server + ";" + "DATABASE=" +
        DatabaseName + ";" + "UID=" + UserID + ";" + "PASSWORD=" + Password + ";port=" + Port;
        _connection = new MySqlConnection(connectionString);

        cLocalbbdd = new LocalBBDDConnection();
    }
    #endregion

    #region Métodos de Conexión a BBDD
    /// <summary>
    /// Abrimos la conexión con la BBDD
    /// </summary>
    private bool OpenConnection()
    {
        try
        {
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            AppHelper.LogError(this, "Error en SqlConnection!", e);
            return false;
        }
    }
    /// <summary>
    /// Cerramos la conexión con la BBDD
    /// </summary>
    private void CloseConnection()
    {
        try
        {
            if (_connection.State == ConnectionState.Open)
            {
                _connection.Close();
            }
        }
        catch (Exception e)
        {
            AppHelper.LogError(this, "Error en Sql Desconnection!", e);
        }
    }

    /// <summary>
    /// On failure it logs, closes any open reader and retries once with retry set to false, so
    /// recursion stops after one repeat. If both attempts fail, _reader keeps whatever it held
    /// before, and the caller's Read call throws into the caller's own catch.
    /// </summary>
    private void RunSelectCommand(string commandQuery, bool retry = true)
    {

        try
        {
            _command = new MySqlCommand(commandQuery, _connection);
            _reader = _command.ExecuteReader();
        }
        catch (Exception e)
        {
            AppHelper.LogError(this, "Algo ha pasado cuando he ejecutado la query!", e);
            CloseDatabaseSelectCommandSync();
            if (retry)
            {
                RunSelectCommand(commandQuery, false);
            }
        }
    }

    /// <summary>
    /// Disposes the command only together with an open reader; when _reader is null or already
    /// closed, nothing happens.
    /// </summary>
    private void CloseDatabaseSelectCommandSync()
    {
        if (_reader != null && !_reader.IsClosed)
        {
            _reader.Close();
            _command.Dispose();
        }
    }

    /// <summary>
    /// Each field is followed by "*-1*" and each row by RowSeparator, so a row (5, a) becomes
    /// "5*-1*a*-1*" plus the separator. An unopened connection returns an empty string, and an
    /// exception returns the rows appended before it.
    /// </summary>
    public string QueryToText(string commandQuery)
    {
        var value = string.Empty;

        try
        {
            if (!OpenConnection()) return string.Empty;

            RunSelectCommand(commandQuery);

            while (_reader.Read())
            {
                for (var i = 0; i < _reader.FieldCount; i++)
                {
                    value += _reader[i].ToString() + "*-1*";
                }
                value += RowSeparator;
            }

            CloseDatabaseSelectCommandSync();
            CloseConnection();
        }
        catch (Exception e)
        {
            AppHelper.LogError(this, "Error en la query " + commandQuery, e);
            CloseDatabaseSelectCommandSync();
            CloseConnection();
        }

        return value;
    }

    /// <summary>
    /// Appends commandQuery to RecordsQuery and picks the row mapping by comparing commandQuery
    /// with two known texts. The result is a List&lt;TimeSlot&gt;, a List&lt;string&gt;, the
    /// boolean false when OpenConnection reports false, or null for any other text.
    /// </summary>
    public object QueryRecords(string commandQuery)
    {
        var query = RecordsQuery + commandQuery;

        if (commandQuery == RecordsTimeSlots)
        {
            var listado = new List<TimeSlot>();
            try
            {
                if (!OpenConnection()) return false;

                RunSelectCommand(query);
                while (_reader.Read())
                {
                    // Column 0 is the slot text, 1 the maximum as an integer, 2 to 4 dates parsed
                    // by AppHelper.ParseDbDate, and 5 the title. A non-numeric column 1 makes
                    // int.Parse throw, and the rows already added are still returned.
                    var date = _reader[0].ToString();

                    var titleNotificacion = _reader[5].ToString();

                    var Max = int.Parse(_reader[1].ToString());
                    var DateStart = AppHelper.ParseDbDate(_reader[2].ToString());
                    var DateEnd = AppHelper.ParseDbDate(_reader[3].ToString());
                    var DateSend = AppHelper.ParseDbDate(_reader[4].ToString());

                    var cSendingList = new TimeSlot(date, Max, DateStart, DateEnd, DateSend, titleNotificacion);
                    listado.Add(cSendingList);
                }
                CloseDatabaseSelectCommandSync();
                CloseConnection();
            }
            catch (Exception e)
            {
                AppHelper.LogError(this, RecordsError, e);
                CloseDatabaseSelectCommandSync();
                CloseConnection();
            }

            return listado;
        }

        if (commandQuery == RecordsValues)
        {
            var listado = new List<string>();

            try
            {
                if (!OpenConnection()) return false;

                RunSelectCommand(query);
                while (_reader.Read())
                {
                    listado.Add(_reader[0].ToString());
                }
                CloseDatabaseSelectCommandSync();
                CloseConnection();
            }
            catch (Exception e)
            {
                AppHelper.LogError(this, "Error en la query ", e);
                CloseDatabaseSelectCommandSync();
                CloseConnection();
            }

            return listado;
        }

        return null;
    }
    #endregion

    #region Métodos Públicos del servicio
    public bool CheckLicense(string commandQuery, string[] names)
    {
        // Sends names[0] and the stored version setting to the check endpoint, so names needs at
        // least one element. Network errors from SendCheckRequest reach the caller.
        return SendCheckRequest(ActionActive, new string[] { names[0], settings.GetValue(SettingVersion) });
    }

    /// <summary>
    /// Maps the element text to an update action and passes names through unchanged; any other
    /// element returns false without a request. Network errors from SendUpdateRequest are not
    /// caught here.
    /// </summary>
    public bool DispatchRequest(string commandQuery, string element, string[] names)
    {
        if (element == ElementFirst)
        {
            return SendUpdateRequest(UpdateFirst, names);
        }
        if (element == ElementSecond)
        {
            return SendUpdateRequest(UpdateSecond, names);
        }
        if (element == ElementThird)
        {
            return SendUpdateRequest(ActionValidate, names);
        }
        return false;
    }

    public bool CanProceed(string commandQuery, string email)
    {
        return false;
    }

    /// <summary>
    /// These wrappers succeed only when SendServiceRequest returns exactly Success, so its
    /// empty-string failures give false.
    /// </summary>
    public bool IsActive(string myEmail)
    {
        return SendServiceRequest(ActionActive, new string[] { myEmail }).Equals(Success);
    }

    public bool RequestActivation(string first, string second, string third, int number)
    {
        // This order fixes the URL layout. first is encoded as the code and number as the number,
        // third is appended unencoded, and second is encoded as the value.
        return SendServiceRequest(ActionRequest, new string[] { first, number.ToString(), third, second }).Equals(Success);
    }

    public bool CheckRegistration(string myEmail)
    {
        return IsRegistered(myEmail, RecordsTimeSlots);
    }

    private bool IsRegistered(string myEmail, string element)
    {
        return SendServiceRequest(ActionRegistration, new string[] { myEmail }).Equals(Success);
    }

    internal bool VerifyLicense(string v1, string myEmail, string ip, string s4, string s5)
    {
        // Sends myEmail, s4 and s5 as the UpdateSecond request, where s4 and s5 are appended to
        // the URL unencoded.
        return DispatchRequest(RecordsTimeSlots, ElementSecond, new string[] { myEmail, s4, s5 });
    }

    public bool IsEnabled(string myEmail)
    {
        return SendServiceRequest(ActionEnabled, new string[] { myEmail }).Equals(Success);
    }

    public bool ValidateFlag(bool active, string value)
    {
        bool valor = false;

        // An inactive flag returns false without contacting the service.
        if (!active) return valor;

        return SendServiceRequest(ActionValidate, new string[] { value }).Equals(Success);
    }
    #endregion

    #region Métodos Privados de ajustes
    /// <summary>
    /// Compares the received text with the first space-separated token of stored, using
    /// culture-sensitive string order rather than numeric order. Stored "1.10 x" against received
    /// "1.9" counts as newer. The result and the received text are saved as settings.
    /// </summary>
    private bool IsNewerVersion(string stored, string received)
    {
        bool result = false;
        result = string.Compare(received, stored.Split(new char[] { ' ' })[0]) > 0;
        settings.SetValue(SettingNewer, result.ToString());
        settings.SetValue(SettingLatest, received);
        settings.SaveSettings();
        return result;
    }

    /// <summary>
    /// Reads the saved period count, moves date forward by (periods - 1) * 2 days, and reports
    /// whether now has reached it; with 4 periods the date moves 6 days. It saves its result under
    /// the same SettingNewer key as IsNewerVersion, so the later call's value is the one kept.
    /// </summary>
    private bool IsPeriodElapsed(DateTime date)
    {
        int periods = Convert.ToInt32(settings.GetValue(SettingPeriods));
        DateTime now = DateTime.Now;
        bool result = false;
        date = date.AddDays((periods - 1) * 2);
        result = DateTime.Compare(now, date) >= 0;
        settings.SetValue(SettingNewer, result.ToString());
        settings.SaveSettings();
        return result;
    }
    #endregion

    #region Peticiones al servicio
    /// <summary>
    /// Builds the query for the action, sends it, and maps the reply to Success, Failure, server
    /// text or an empty string. ActionRequest needs four data items and the validate, active and
    /// registration actions need one. An unknown action sends the bare query, and ActionEnabled
    /// puts no data in the URL but later uses data[0] as the stored version.
    /// </summary>
    public string SendServiceRequest(string action, string[] data)
    {
        string url = serviceUrl + UrlQuery;

        if (action == ActionValidate || action == ActionActive)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlValue + UrlEncoder.EncodeForUrl(data[0], encodingKey);
        }
        else if (action == ActionRegistration)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlCode + UrlEncoder.EncodeForUrl(data[0], encodingKey);
        }
        else if (action == ActionRequest)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlCode + UrlEncoder.EncodeForUrl(data[0], encodingKey)
                + UrlNumber + UrlEncoder.EncodeForUrl(data[1], encodingKey) + UrlRaw + data[2] + UrlValue + UrlEncoder.EncodeForUrl(data[3], encodingKey);
        }
        else if (action == ActionEnabled)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey);
        }

        using (var client = new WebClient())
        {
            try
            {
                // Network, JSON and date-parse errors below are caught at the end and logged, and
                // the method then returns an empty string.
                string response = client.DownloadString(new Uri(url));

                if (response.Contains(ResponseMarker))
                {
                    DialogService.ShowMessageWindow(response);
                    return string.Empty;
                }

                if (response.Contains(ErrorMarker))
                {
                    var error = JsonConvert.DeserializeAnonymousType(response, new { error = string.Empty });
                    // Errors are shown only for ActionRequest when its number text isn't SkipCount
                    // and its last value is non-empty; every other error returns quietly.
                    if (action.Equals(ActionRequest) && data[1] != SkipCount && data[3] != string.Empty)
                    {
                        DialogService.ShowMessageWindow(ErrorTitle + action + ErrorSeparator + error.error);
                    }
                    return string.Empty;
                }

                if (action.Equals(ActionValidate))
                {
                    var validation = JsonConvert.DeserializeAnonymousType(response,
                        new { result = new { First = string.Empty, Second = string.Empty, Third = string.Empty } });

                    if (!validation.result.First.Equals(Failure))
                    {
                        // The periods value must be saved before IsPeriodElapsed runs, because
                        // that method reads it back from settings. Success needs both a newer
                        // received version and an elapsed period counted from the Third date.
                        settings.SetValue(SettingPeriods, validation.result.First);
                        settings.SaveSettings();

                        if (!IsNewerVersion(settings.GetValue(SettingVersion), validation.result.Second))
                        {
                            return Failure;
                        }
                        return IsPeriodElapsed(DateTime.Parse(validation.result.Third)) ? Success : Failure;
                    }

                    // When First equals Failure, the version comparison still runs for its saved
                    // settings, and First is returned, giving Failure.
                    IsNewerVersion(settings.GetValue(SettingVersion), validation.result.Second);
                    return validation.result.First;
                }

                if (action.Equals(ActionEnabled))
                {
                    var enabled = JsonConvert.DeserializeAnonymousType(response,
                        new { result = new { First = string.Empty, Second = string.Empty } });

                    // Enablement resets the period count to DefaultPeriods, then succeeds only if
                    // the first result field counts as newer than data[0].
                    settings.SetValue(SettingPeriods, DefaultPeriods);
                    settings.SaveSettings();

                    return IsNewerVersion(data[0], enabled.result.First) ? Success : Failure;
                }

                if (action.Equals(ActionActive) || action.Equals(ActionRegistration) || action.Equals(ActionRequest))
                {
                    // A JSON null reply deserializes to null and becomes Failure; otherwise the
                    // server's result text is returned for the caller to compare.
                    var answer = JsonConvert.DeserializeAnonymousType(response, new { result = string.Empty });
                    if (answer == null)
                    {
                        return Failure;
                    }
                    return answer.result;
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogInfo(RequestFailed + ex?.ToString(), this);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// This method has no catch, so network and JSON errors reach the caller, and any reply without
    /// the two markers counts as success. UpdateSecond appends data[1] and data[2] unencoded, and
    /// ActionValidate sends data[1] as the extra value and data[0] as the value.
    /// </summary>
    public bool SendUpdateRequest(string action, string[] data)
    {
        string url = updateUrl + UrlQuery;

        if (action == UpdateFirst)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlValue + UrlEncoder.EncodeForUrl(data[1], encodingKey)
                + UrlCode + UrlEncoder.EncodeForUrl(data[0], encodingKey);
        }
        else if (action == UpdateSecond)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlCode + UrlEncoder.EncodeForUrl(data[0], encodingKey)
                + UrlRaw + data[1] + UrlRawSecond + data[2];
        }
        else if (action == ActionValidate)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlExtra + UrlEncoder.EncodeForUrl(data[1], encodingKey)
                + UrlValue + UrlEncoder.EncodeForUrl(data[0], encodingKey);
        }

        using (var client = new WebClient())
        {
            string response = client.DownloadString(new Uri(url));

            if (response.Contains(ResponseMarker))
            {
                DialogService.ShowMessageWindow(response);
                return false;
            }

            if (response.Contains(ErrorMarker))
            {
                var error = JsonConvert.DeserializeAnonymousType(response, new { error = string.Empty });
                DialogService.ShowMessageWindow(ErrorTitle + action + ErrorSeparator + error.error);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Only ActionActive adds parameters, data[0] as the value and data[1] as the extra value;
    /// other actions send the bare query. Marker handling matches SendUpdateRequest, and exceptions
    /// reach the caller here too.
    /// </summary>
    public bool SendCheckRequest(string action, string[] data)
    {
        string url = checkUrl + UrlQuery;

        if (action == ActionActive)
        {
            url = url + UrlAction + UrlEncoder.EncodeForUrl(action, encodingKey) + UrlValue + UrlEncoder.EncodeForUrl(data[0], encodingKey)
                + UrlExtra + UrlEncoder.EncodeForUrl(data[1], encodingKey);
        }

        using (var client = new WebClient())
        {
            string response = client.DownloadString(new Uri(url));

            if (response.Contains(ResponseMarker))
            {
                DialogService.ShowMessageWindow(response);
                return false;
            }

            if (response.Contains(ErrorMarker))
            {
                var error = JsonConvert.DeserializeAnonymousType(response, new { error = string.Empty });
                DialogService.ShowMessageWindow(ErrorTitle + action + ErrorSeparator + error.error);
                return false;
            }

            return true;
        }
    }
    #endregion
}
