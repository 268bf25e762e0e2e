using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIVEX.Auxiliar.Controllers;
using System.Drawing.Printing;

namespace App.Printing {
    /// <summary>
    /// Lógica de interacción para PrintDialogWindow.xaml
    /// </summary>
    public sealed partial class PrintDialogWindow : Window {
        //Nombre de la carpeta
        private string FolderName { get; set; }
        //Texto de la acción de la ventana
        private string CurrentLabel;
        /// <summary>
        /// Clase que contiene la información de la tarea
        /// </summary>
        private PrintJob JobSettings;
        //Modos de la ventana del diálogo
        private DialogMode DialogMode { get; set; }
        //Panel de impresoras que se refresca al guardar
        private PrinterPanel Panel { get; set; }
        //Indica si hay algún cambio que provenga de la opción personalizado de tamaño
        private bool IsFromCustomService = false;
        //Permite indicar si el cambios de personalizado a otro en el tamaño se activa o no
        private bool AllowCustomServiceChange = true;

        /// <summary>
        /// Constructor del Add Dialog
        /// </summary>
        public PrintDialogWindow(PrinterPanel Panel, DialogMode DialogMode, PrintJob JobSettings) {
            this.Panel = Panel;
            this.DialogMode = DialogMode;
            SetJobSettings(JobSettings);
            this.FolderName = string.Empty;
            this.IsFromCustomService = false;

            InitializeComponent();
            DataContext = this;

            switch (this.DialogMode) {
                case DialogMode.Add:
                    // In add mode, changing printer refills the paper list. The handler is
                    // attached before LoadPrinters so that selecting the first printer fills the
                    // papers.
                    this.PrinterComboBox.SelectionChanged += PrinterBox_SelectionChanged;
                    SetCurrentLabel(StringResources.Get(-108791864));
                    break;
                case DialogMode.Edit:
                    SetCurrentLabel(StringResources.Get(-108791835));
                    this.PrinterComboBox.Visibility = Visibility.Hidden;
                    // In edit mode the fields are filled and the handlers attached before the
                    // printer list is loaded, so selecting the current printer while loading
                    // already goes through those handlers.
                    RefreshFromSettings();
                    break;
            }

            LoadPrinters();
            // From here on, ChangeContentFromCustomOption only rebuilds on a real change of mode.
            AllowCustomServiceChange = false;
        }

        public string GetCurrentLabel() {
            return CurrentLabel;
        }

        public void SetCurrentLabel(string Label) {
            CurrentLabel = Label;
        }

        public PrintJob GetJobSettings() {
            return JobSettings;
        }

        public void SetJobSettings(PrintJob Settings) {
            JobSettings = Settings;
        }

        /// <summary>
        /// Rellena los datos de la ventana con los proporcionados por la tarea
        /// </summary>
        public void LoadPrinters() {
            PaperSizeInfo SelectedPrinter = null;
            string SavedPaperName = GetJobSettings().GetPaperName();

            //Rellenar el desplegable de las impresoras
            foreach (PaperSizeInfo Printer in PaperCatalog.GetInstalledPrinters()) {
                PrinterComboBox.Items.Add(Printer.GetPrinterName());
                if (DialogMode == DialogMode.Edit && Printer.GetPrinterName().Equals(GetJobSettings().GetDestination())) {
                    SelectedPrinter = Printer;
                    PrinterComboBox.SelectedItem = SelectedPrinter.GetPrinterName();
                }
            }
            if (DialogMode == DialogMode.Add) {
                // In add mode the first installed printer is selected. With no printers installed
                // nothing is selected, there are no papers, and a new service cannot be saved.
                PrinterComboBox.SelectedIndex = 0;
                AcceptButton.IsEnabled = PrinterComboBox.SelectedItem != null;
            }
            //Intentar coger los datos de la impresora a la que se quiere añadir las instrucciones
            SelectedPrinter = DialogMode == DialogMode.Add && PrinterComboBox.SelectedItem != null ? PaperCatalog.GetPrinter(PrinterComboBox.SelectedItem.ToString()) : SelectedPrinter;

            // A new service starts on the printer's current paper. An edited one keeps the paper
            // it had saved.
            string Fallback = DialogMode == DialogMode.Add ? SelectedPrinter?.GetPaperSize().PaperName : SavedPaperName;

            if (PaperComboBox.Items.Count <= 0) {
                if (SelectedPrinter != null) {
                    foreach (PaperSize Size in SelectedPrinter.GetPaperSizes()) {
                        PaperComboBox.Items.Add(Size.PaperName);
                        if (Size.PaperName.Equals(Fallback)) {
                            PaperComboBox.SelectedItem = Size.PaperName;
                        }
                    }
                }
            } else {
                // When the paper list is already filled, only the paper chosen above is reselected,
                // and only if that printer offers it.
                if (PaperComboBox.Items.Contains(Fallback ?? string.Empty)) {
                    PaperComboBox.SelectedItem = Fallback ?? string.Empty;
                }
            }
            if (FolderComboBox.Items.Count <= 0) {
                LoadFolderSizes();
            }

            // The same-size option is chosen when the source and output size texts match. This
            // also fills the size box for that option. A new service has no sizes yet and starts
            // on the saved sizes.
            SetSizeOption(GetJobSettings().GetPrintSize() != null && GetJobSettings().GetPaperSize().SizeText() == GetJobSettings().GetPrintSize().SizeText());

            // ComboBox de FitTo
            FitToComboBox.Items.Add(LocalizationManager.GetInstance().Translate("dialog_fit_page"));
            FitToComboBox.Items.Add(LocalizationManager.GetInstance().Translate("dialog_fit_multipage"));
            FitToComboBox.Items.Add(LocalizationManager.GetInstance().Translate("dialog_fit_custom"));
            FitToComboBox.SelectedItem = GetFitToString(GetJobSettings().GetMeasureUnit());
            // FitToBox_SelectionChanged is attached after the saved fit mode is selected, so
            // loading does not write it back.
            FitToComboBox.SelectionChanged += FitToBox_SelectionChanged;
        }

        /// <summary>
        /// Marca la opción de tamaño igual al original o la de tamaño de salida
        /// </summary>
        private void SetSizeOption(bool IsSameSize) {
            if (IsSameSize) {
                SameSizeRadioButton.IsChecked = true;
            } else {
                OutputSizeRadioButton.IsChecked = true;
            }
            ChangeContentFromCustomOption(IsSameSize);
        }

        /// <summary>
        /// Rellena el desplegable de la carpeta con los tamaños guardados
        /// </summary>
        private void LoadFolderSizes() {
            foreach (PrintSize Size in ServicesController.Controller.GetSizes().Values) {
                FolderComboBox.Items.Add(Size.SizeText());
            }
            if (GetJobSettings() == null) { return; }
            FolderComboBox.SelectedItem = GetJobSettings().GetPrintSize()?.SizeText();
        }

        /// <summary>
        /// Añade un tamaño al desplegable de tamaño y lo selecciona. A size already listed is only
        /// selected.
        /// </summary>
        internal void AddSizeEntry(PrintSize Size) {
            if (!SizeComboBox.Items.Contains(Size.SizeText())) {
                SizeComboBox.Items.Add(Size.SizeText());
            }
            SizeComboBox.SelectedIndex = SizeComboBox.Items.IndexOf(Size.SizeText());
        }

        /// <summary>
        /// Rellena el desplegable de tamaño con los tamaños disponibles
        /// </summary>
        private void PopulateSizeBox() {
            foreach (string Size in ServicesController.Controller.GetSizeOrder()) {
                SizeComboBox.Items.Add(Size);
            }
            SizeComboBox.SelectedIndex = 0;

            if (GetJobSettings() == null) { return; }
            if (GetJobSettings().GetPrintSize() != null && ServicesController.Controller.GetSizes().Contains(GetJobSettings().GetPrintSize().SizeText())) {
                SizeComboBox.SelectedItem = GetJobSettings().GetPrintSize().SizeText();
            }

            // PrintSize_Changed is attached only after the preset selection, so filling the list
            // does not overwrite the output size. Each call adds it once more, and UpdateSizeBox
            // removes one copy.
            SizeComboBox.SelectionChanged += PrintSize_Changed;
        }

        /// <summary>
        /// Cuando se cambia el seleccionado del desplegable de tamaño se guarda el nuevo tamaño seleccionado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintSize_Changed(object sender, SelectionChangedEventArgs e) {
            // Outside the custom mode the output size follows the selected saved size. In the
            // custom mode it is the source size.
            if (!IsFromCustomService) {
                GetJobSettings().SetPrintSize(ServicesController.Controller.GetSize(GetSelectedSize()));
                return;
            }
            GetJobSettings().SetPrintSize(GetJobSettings().GetPaperSize());
        }

        public void RefreshFromSettings() {
            //Rellenar el textbox del nombre
            NameTextBox.Text = GetJobSettings().GetName();
            FolderName = GetJobSettings().GetDestination();
            //Rellenar el label de la carpeta de salida
            FolderLabel.Content = GetFolderName(FolderName);
            ShowOutputTarget(GetJobSettings().GetDeviceKind());
        }

        /// <summary>
        /// Cambia las pestañas visibles de la interfaz según el modo de la instrucción
        /// </summary>
        /// <param name="Target"></param>
        private void ShowOutputTarget(DeviceKind Target) {
            switch (Target) {
                case DeviceKind.Impresora:
                    PrinterComboBox.Visibility = Visibility.Visible;
                    PaperComboBox.Visibility = Visibility.Visible;
                    PrinterComboBox.SelectionChanged += PrinterBox_SelectionChanged;
                    PaperComboBox.SelectionChanged += PaperBox_SelectionChanged;
                    break;
                case DeviceKind.Carpeta:
                    PrinterComboBox.Visibility = Visibility.Hidden;
                    PaperComboBox.Visibility = Visibility.Hidden;
                    PrinterGrid.Visibility = Visibility.Visible;
                    FolderGrid.Visibility = Visibility.Visible;
                    FolderComboBox.SelectionChanged += FolderBox_SelectionChanged;
                    break;
            }
            // Handlers are added here on top of any attached earlier. Calling this twice would
            // make each change run twice.
            NameTextBox.TextChanged += ServiceName_Changed;
            SizeComboBox.SelectionChanged += SizeBox_SelectionChanged;
        }

        private void ServiceName_Changed(object sender, TextChangedEventArgs e) {
            GetJobSettings().SetName(NameTextBox.Text);
        }

        private void PrinterBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            PrinterSettings Settings = new PrinterSettings();
            Settings.PrinterName = PrinterComboBox.SelectedItem.ToString();
            PaperComboBox.Items.Clear();

            bool first = true;
            foreach (PaperSize Size in Settings.PaperSizes) {
                PaperComboBox.Items.Add(Size.PaperName);
                if (first) {
                    PaperComboBox.SelectedItem = Size.PaperName;
                    first = false;
                }
            }

            if (DialogMode == DialogMode.Edit) {
                GetJobSettings().SetDestination(PrinterComboBox.SelectedItem.ToString());
                GetJobSettings().SetPaperName(PaperComboBox.SelectedItem.ToString());
            }
        }

        private void FolderBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            GetJobSettings().SetPaperName(FolderComboBox.SelectedItem.ToString());
            GetJobSettings().SetPaperSize(ServicesController.Controller.GetSize(GetJobSettings().GetPaperName()));
            UpdateSizeBox();
        }

        private void PaperBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                GetJobSettings().SetPaperName(PaperComboBox.SelectedItem.ToString());
                // The source size is measured in millimetres on the destination printer. If the
                // lookup fails, the exception is swallowed and the earlier source size stays.
                GetJobSettings().SetPaperSize(new PrintSize(PaperCatalog.GetPrinter(GetJobSettings().GetDestination()).GetPaperDimensionsMm(GetJobSettings().GetPaperName())));

                if (IsFromCustomService) {
                    UpdateSizeBox();
                }
            } catch (Exception) { }
        }

        private void SizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                if (IsFromCustomService) {
                    GetJobSettings().SetPrintSizeName(PaperComboBox.SelectedItem.ToString());
                    // A new service takes its output size from the saved sizes. An edited one
                    // measures the paper on its printer.
                    GetJobSettings().SetPrintSize(DialogMode == DialogMode.Add ? ServicesController.Controller.GetSize(GetJobSettings().GetPrintSizeName()) : new PrintSize(PaperCatalog.GetPrinter(GetJobSettings().GetDestination()).GetPaperDimensionsMm(GetJobSettings().GetPrintSizeName())));
                }
            } catch (Exception) {
            }
        }

        private void FitToBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            GetJobSettings().SetMeasureUnit(GetFitTo((string)FitToComboBox.SelectedItem));
        }

        private void Cancel_Clicked(object sender, RoutedEventArgs e) {
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Obtenemos la carpeta de entrada y si se ha seleccionado alguna, rellena los datos necesarios
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseInput_Clicked(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The path is used only when one was actually chosen. An empty SelectedPath leaves the
            // destination as it was.
            if (dialog.ShowDialog().ToString() != string.Empty && dialog.SelectedPath != string.Empty) {
                FolderName = dialog.SelectedPath;
                FolderLabel.Content = GetFolderName(dialog.SelectedPath);
                GetJobSettings().SetDestination(FolderName);
            }
        }

        private void ManageSizes_Clicked(object sender, RoutedEventArgs e) {
            new SizeEditorWindow(this) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        //Escoge entre usar el tamaño original o el tamaño de salida
        private void SizeOption_Changed(object sender, RoutedEventArgs e) {
            if (sender.GetType() != typeof(RadioButton)) {
                return;
            }
            RadioButton Option = (RadioButton)sender;
            // Only the buttons with these names switch the mode. Any other sender is ignored.
            switch (Option.Name) {
                case "SameSizeRadioButton":
                    ChangeContentFromCustomOption(true);
                    break;
                case "OutputSizeRadioButton":
                    ChangeContentFromCustomOption(false);
                    break;
            }
        }

        //Traducir la ruta a algo útil para el usuario
        private string GetFolderName(string folderPath) {
            // Paths are shortened for the label. "C:\a\b\c" becomes "/ ... /b/c". If that is
            // longer than 31 characters, only the last folder is kept. A path with two parts or
            // fewer shows only its first part.
            string[] Parts = folderPath.Replace('\\', '/').Split(new char[] { '/' });
            string FolderText = Parts.Length > 2 ? "/ ... /" + Parts[Parts.Length - 2] + '/' + Parts[Parts.Length - 1] : Parts[0];
            if (FolderText.Length <= 31) {
                return FolderText;
            }
            return "/ ... /" + Parts[Parts.Length - 1];
        }

        //Genera una nueva tarea con los datos de la ventana
        public PrintJob BuildJobSettings() {
            string Name = NameTextBox.Text;
            string Printer = GetSelectedDestination(DeviceKind.Impresora);
            string Paper = GetSelectedPaper(DeviceKind.Impresora);
            string Size = GetSelectedSize();
            PrintSize SourceSize = new PrintSize(PaperCatalog.GetPrinter(Printer).GetPaperDimensionsMm(Paper));
            // With the same-size option the size box holds the paper's name, and the output size is
            // the source size, as PrintSize_Changed sets it.
            PrintSize OutputSize = IsFromCustomService ? SourceSize : ServicesController.Controller.GetSize(Size);
            // A new service always targets a printer, uses both cache modes and uses multipage
            // fit, whatever the fit box shows. The name is passed twice.
            PrintJob Settings = new PrintJob(Name, Name, PrintMode.Ambos, DeviceKind.Impresora, Printer, Paper, Size, SourceSize, OutputSize, MeasureUnit.MultiPage);
            Settings.SetInstantTemplates(TemplateLookup.LoadDefaultTemplates(PrintMode.Instantanea));
            Settings.SetBatchTemplates(TemplateLookup.LoadDefaultTemplates(PrintMode.Lote));
            return Settings;
        }

        /// <summary>
        /// Devolvemos el seleccionado del desplegable de impresora si el modo es impresora, o la carpeta si el modo es carpeta
        /// </summary>
        /// <param name="Target"></param>
        /// <returns></returns>
        private string GetSelectedDestination(DeviceKind Target) {
            switch (Target) {
                case DeviceKind.Impresora:
                    return PrinterComboBox.SelectedValue.ToString();
                case DeviceKind.Carpeta:
                    return FolderName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Segun el modo de salida
        /// -Si el modo es impresora retornamos el seleccionado del desplegable de papel
        /// -Si es carpeta retornamos el seleccionado del desplegable de la carpeta
        /// </summary>
        /// <param name="Target"></param>
        /// <returns></returns>
        private string GetSelectedPaper(DeviceKind Target) {
            switch (Target) {
                case DeviceKind.Impresora:
                    return PaperComboBox.SelectedValue.ToString();
                case DeviceKind.Carpeta:
                    return FolderComboBox.SelectedValue.ToString();
            }
            return string.Empty;
        }

        private string GetSelectedSize() {
            return SizeComboBox.SelectedValue.ToString();
        }

        /// <summary>
        /// Cambia el contenido del desplegable de la ventana hacia la opción personalizada o hacia otra según el parámetro esCustom
        /// </summary>
        /// <param name="EsCustom"></param>
        private void ChangeContentFromCustomOption(bool EsCustom) {
            try {
                // During construction every call goes through so the controls get their first
                // state. After the constructor clears AllowCustomServiceChange, the box is rebuilt
                // only when the mode really changes.
                if (AllowCustomServiceChange || IsFromCustomService != EsCustom) {
                    IsFromCustomService = EsCustom;
                    if (EsCustom) {
                        UpdateSizeBox();
                        ManageSizesButton.IsEnabled = false;
                        SizeComboBox.IsEnabled = false;
                        FitToComboBox.IsEnabled = false;
                    } else {
                        // The size list is cleared first because PopulateSizeBox only appends.
                        // Without the clear, every switch back from the custom mode would add the
                        // sizes again.
                        SizeComboBox.Items.Clear();
                        PopulateSizeBox();
                        ManageSizesButton.IsEnabled = true;
                        SizeComboBox.IsEnabled = true;
                        FitToComboBox.IsEnabled = true;
                    }
                }
            } catch (Exception exception) {
                AppHelper.LogError(typeof(PrintDialogWindow), string.Empty, exception);
            }
        }

        /// <summary>
        /// Actualiza el desplegable de tamaño para mostrar solo el tamaño del papel de origen
        /// </summary>
        private void UpdateSizeBox() {
            try {
                SizeComboBox.Items.Clear();
                DeviceKind Type = GetJobSettings() != null ? GetJobSettings().GetDeviceKind() : DeviceKind.Impresora;
                string Fallback = GetSelectedPaper(Type);
                SizeComboBox.Items.Add(Fallback);
                SizeComboBox.SelectedIndex = 0;
                // Here the size box holds only the source paper, so its selection must not write
                // an output size from the saved sizes.
                SizeComboBox.SelectionChanged -= PrintSize_Changed;
            } catch (Exception exception) {
                AppHelper.LogError(typeof(PrintDialogWindow), string.Empty, exception);
            }
        }

        private void Accept_Clicked(object sender, RoutedEventArgs e) {
            // The fit check runs first, and it may switch the output to its turned form before the
            // service is saved.
            if (SizeExceedsPaper()) {
                DialogService.ShowNumberedDialog(21);
                return;
            }
            switch (DialogMode) {
                //Si estamos añadiendo una nueva instrucción
                case DialogMode.Add:
                    PrintJob newSettings = BuildJobSettings();
                    //Si la instrucción ya estaba añadida anteriormente devolvemos un mensaje de error
                    if (ServicesController.Controller.GetService(newSettings.GetName()) != null) {
                        DialogService.ShowNumberedDialog(11);
                        return;
                    }
                    ServicesController.Controller.SaveService(newSettings);
                    Panel.Reload();
                    break;
                case DialogMode.Edit:
                    ServicesController.Controller.UpdateService(GetJobSettings());
                    Panel.NotifyServiceSaved(GetJobSettings().GetId());
                    break;
            }
            AppHelper.LogInfo(StringResources.Get(-108791965) + NameTextBox.Text, this);
            Window.GetWindow(this).Close();
        }

        private void DeleteService_Clicked(object sender, RoutedEventArgs e) {
            if (DialogMode == DialogMode.Add) {
                return;
            }
            // For a default service a notice is shown, but deletion still goes on to the
            // confirmation.
            if (IsDefaultService()) {
                DialogService.ShowNumberedDialog(12);
            }
            if (MessageBox.Show(StringResources.Get(-108792057) + GetJobSettings().GetName() + StringResources.Get(-108802824), StringResources.Get(-108792030), MessageBoxButton.YesNo)
                == MessageBoxResult.Yes) {
                ServicesController.Controller.RemoveService(GetJobSettings());
                Panel.Reload();
                Window.GetWindow(this).Close();
            }
        }

        /// <summary>
        /// Indica si la tarea es uno de los servicios por defecto
        /// </summary>
        /// <returns></returns>
        private bool IsDefaultService() {
            string DefaultSize = AppSettings.GetInstance().GetValue("DEFAULT_PRINT_SIZE_NAME");
            string DefaultService = AppSettings.GetInstance().GetValue("DEFAULT_SERVICE_NAME");
            // A service counts as default when its name equals either configured name, compared by
            // exact text.
            return GetJobSettings().GetName().Equals(DefaultSize) || GetJobSettings().GetName().Equals(DefaultService);
        }

        /// <summary>
        /// Comprueba si el tamaño de salida cabe en el papel, girándolo si solo cabe girado
        /// </summary>
        /// <returns></returns>
        private bool SizeExceedsPaper() {
            PrintSize OutputSize, SourceSize;
            bool Exceeds = false;
            PrintSize RotatedSize;
            string SourcePaper = GetSelectedPaper(GetJobSettings() != null ? GetJobSettings().GetDeviceKind() : DeviceKind.Impresora);
            string NewSize = GetSelectedSize();
            // When the chosen size has the same text as the source paper, nothing is measured and
            // the size counts as fitting.
            if (SourcePaper == NewSize) {
                return Exceeds;
            }
            // A folder's paper is one of the saved sizes; a printer's paper is measured on the printer.
            SourceSize = GetJobSettings().GetDeviceKind() == DeviceKind.Carpeta ? ServicesController.Controller.GetSize(SourcePaper) : new PrintSize(PaperCatalog.GetPrinter(GetSelectedDestination(DeviceKind.Impresora)).GetPaperDimensionsInUnit(SourcePaper, GetJobSettings().GetMeasureUnit()));
            OutputSize = ServicesController.Controller.GetSize(NewSize);
            // The output fits as is when both sides are within the paper. If not, it is tried
            // turned a quarter: its width against the paper height and its height against the
            // paper width. Only when neither way fits is the size refused.
            if (OutputSize.Width() > SourceSize.Width() || OutputSize.Height() > SourceSize.Height()) {
                if (OutputSize.Width() <= SourceSize.Height() && OutputSize.Height() <= SourceSize.Width()) {
                    // The turned size swaps width and height and is named from them divided by 10.
                    // For a 100 by 150 output this gives the text "15 x 10", with width 150 and
                    // height 100.
                    RotatedSize = new PrintSize((OutputSize.Height() / 10d).ToString() + " x " + (OutputSize.Width() / 10d).ToString(), OutputSize.Height(), OutputSize.Width());
                    // Names are compared by size text, so a turned size already saved is reused
                    // instead of being added twice. After an add, the saved sizes are re-sorted.
                    if (!Exists(RotatedSize)) {
                        ServicesController.Controller.SaveSize(RotatedSize);
                        ServicesController.Controller.OrderSizes();
                    }
                    // Here the check writes to the settings: the turned size replaces the output
                    // size before saving.
                    GetJobSettings().SetPrintSize(RotatedSize);
                    // Listed and selected too, so that a new service, built from the list, keeps it.
                    AddSizeEntry(RotatedSize);
                } else {
                    Exceeds = true;
                }
            }
            return Exceeds;
        }

        //Retorna el texto para el tipo de ajuste
        static string GetFitToString(MeasureUnit fitType) {
            switch (fitType) {
                case MeasureUnit.False:
                    return LocalizationManager.GetInstance().Translate("dialog_fit_custom");
                case MeasureUnit.Page:
                    return LocalizationManager.GetInstance().Translate("dialog_fit_page");
            }
            return LocalizationManager.GetInstance().Translate("dialog_fit_multipage");
        }

        //Convierte una cadena en el tipo de ajuste
        private MeasureUnit GetFitTo(string src) {
            if (src == LocalizationManager.GetInstance().Translate("dialog_fit_custom")) {
                return MeasureUnit.False;
            }
            if (src == LocalizationManager.GetInstance().Translate("dialog_fit_page")) {
                return MeasureUnit.Page;
            }
            return MeasureUnit.MultiPage;
        }

        private void FitToComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void SizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        internal bool Exists(PrintSize Size) {
            foreach (PrintSize SavedSize in ServicesController.Controller.GetSizes().Values) {
                // Sizes are matched by their text alone. Width and height are not compared.
                if (SavedSize.SizeText() == Size.SizeText()) {
                    return true;
                }
            }
            return false;
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e) {
        }

        private void OutputSizeRadioButton_Checked(object sender, RoutedEventArgs e) {
        }
    }
}
