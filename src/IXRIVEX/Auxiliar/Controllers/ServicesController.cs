using IXRIVEX.Auxiliar.Items;
using IXRIVEX.Auxiliar.Utils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRIVEX.Auxiliar.Controllers {
    /// <summary>
    /// Singleton that caches the services and the paper-size table. The caches are filled once,
    /// when the single instance is built.
    /// </summary>
    public class ServicesController {
        private LocalBBDDConnection _localbbdd;

        private Hashtable _allServices;
        private Hashtable _sizes;
        private List<string> _sizeOrder;

        private LayoutStore _conItem = LayoutStore.GetInstance();        
        private AppSettings _utils;
        
        private ServicesController() {
            _localbbdd = new LocalBBDDConnection();
            _utils = AppSettings.GetInstance();
            _allServices = GetAllServices();
            _sizes = LoadSizeTable();
        }

        /// <summary>
        /// Built on first use of the type. The constructor loads services and sizes at that point.
        /// _sizeOrder stays null until OrderSizes runs, so GetSizeOrder returns null before then.
        /// </summary>
        private static readonly ServicesController _instance = new ServicesController();

        public static ServicesController Controller {
            get {                
                return _instance;
            }            
        }

        public PrintJob GetService(string id) { 
            // An empty id returns null without a lookup. An unknown id also gives null, because
            // the Hashtable indexer returns null for missing keys.
            if(id == null || id.Equals(string.Empty)) {
                return null;
            }
            return (PrintJob) _allServices[id];
        }

        public List<string> GetSizeOrder() {
            return _sizeOrder;
        }

        /// <summary>
        /// Maps each mode to its configured service. The value is null when the setting names no
        /// cached service.
        /// </summary>
        public Hashtable GetDefaultServices() {
            Hashtable tit = new Hashtable {
                {PrintMode.Instantanea, GetService(_utils.GetValue(StringResources.Get(-108799586)))},
                {PrintMode.Lote, GetService(_utils.GetValue(StringResources.Get(-108799576)))},
            };
            return tit;
        }

        public Hashtable GetAllServices() {
            Hashtable hashtable = new Hashtable();
            // If loading throws, the error is logged and the empty table created above is
            // returned.
            try {
                hashtable = _conItem.LoadPagesCache();
                return hashtable;
            } catch (Exception e) {
                AppHelper.LogError(typeof(ServicesController), StringResources.Get(-108802518), e);
            }
            return hashtable;            
        }

        public Hashtable GetZoneServices(PrintMode type) {
            return _conItem.GetPagesByMode(type);
        }

        /// <summary>
        /// Search for a Instantanea job that shares the specified destination
        /// </summary>
        public PrintJob GetFullServiceBy(PrintJob destination) {
            PrintJob foundService = null;            
            // Reads from the store on every call, not from _allServices. When several services
            // match, the last one in Hashtable enumeration order wins, and that order is not
            // defined.
            foreach(PrintJob service in this.GetAllServices().Values) {
                if (service.GetMode().Equals(PrintMode.Instantanea) &&
                    service.GetDestination().Equals(destination.GetDestination())) {
                    foundService = service;
                }
            }
            return foundService;
        }

        internal void SaveService(PrintJob f) {
            _conItem.SavePage(f);
        }

        internal void UpdateService(PrintJob f) {
            _conItem.UpdatePage(f);
            // Keeps the cache in step with the store, keyed by os().
            _allServices[f.GetId()] = f;            
        }

        internal void DeleteService(PrintJob f) {
            _conItem.RemovePageEntry(f);
        }

        internal void SaveSize(PaperSize2 f) {
            _conItem.AddSize(f);
        }
        internal PaperSize2 GetSizeById(string f) {
            return (PaperSize2) _sizes[f];
        }
        internal Hashtable LoadSizeTable() {
            return _conItem.GetSizes();
        }        

        internal void RemoveServiceById(string f) {
            _allServices.Remove(f);
        }

        // The same members under the names the windows call them.
        internal Hashtable GetSizes() => LoadSizeTable();
        internal PaperSize2 GetSize(string f) => GetSizeById(f);
        internal void AddService(PrintJob f) => SaveService(f);
        internal void RemoveService(string f) => RemoveServiceById(f);

        /// <summary>
        /// Removes the service from the store and from the cache.
        /// </summary>
        internal void RemoveService(PrintJob f) {
            DeleteService(f);
            RemoveServiceById(f.GetId());
        }

        /// <summary>
        /// Rounds each difference to two decimals before halving. Example: (21, 29.7, 20, 28) gives
        /// {0.5, 0.85, 20, 28}. If a half is negative, the inner size is tried rotated: (29.7, 21,
        /// 20, 28) gives {0.85, 0.5, 28, 20}. The rotated result is returned even if still
        /// negative.
        /// </summary>
        internal static double[] NormalizeRange(double d, double d1, double d2, double d3) {
            double width1 = Math.Round((d - d2) * 100) / 100 / 2;
            double height1 = Math.Round((d1 - d3) * 100) / 100 / 2;

            if(!(width1 == 0 || height1 == 0)) {
                if (width1 < 0 || height1 < 0) {
                    width1 = Math.Round((d - d3) * 100) / 100 / 2;
                    height1 = Math.Round((d1 - d2) * 100) / 100 / 2;
                    return new double[] { width1, height1, d3, d2 };
                }
            }
            if (width1 > 0 && height1 > 0) {
                return new double[] { width1, height1, d2, d3 };
            }
            // A zero difference, or one that is not positive, falls back to no margins and the
            // outer size.
            return new double[] { 0, 0, d, d1 };
        }

        public static string SearchSize(PrintJob job) {
            // Secondary labels are checked first, so a name found in both lists gets the secondary
            // result.
            if (IsInArray(TextResources.SecondaryLabels, job.GetPaperName())) {
                return StringResources.Get(-108802086);
            } else if (IsInArray(TextResources.PrimaryLabels, job.GetPaperName())) {
                return StringResources.Get(-108802066);
            }
            return null;
        }
        
        /// <summary>
        /// Case-sensitive substring match. An empty haystack gives false. A null paper throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsInArray(string[] haystack, string paper) {
            foreach(string needle in haystack) {
                if (paper.Contains(needle)) return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds _sizeOrder from the store, ordered by width and then by height, both ascending.
        /// </summary>
        public void OrderSizes() {            
            List<PaperSize2> imSizes = new List<PaperSize2>();
            List<PaperSize2> fillerSizes = new List<PaperSize2>();
            PaperSize2 temp = new PaperSize2(StringResources.Get(-108802062));

            try {
                // Clear throws on the first run while the list is still null, and the catch
                // creates it.
                _sizeOrder.Clear();
            }catch (Exception) {
                _sizeOrder = new List<string>();
            }

            foreach (PaperSize2 mediaSize in LoadSizeTable().Values) {                
                imSizes.Add(mediaSize);
            }                        

            while (imSizes.Count > 0) {                
                // Every width must be below this start value. Otherwise nothing matches minWidth,
                // nothing is removed, and the outer loop never ends.
                double minWidth = 99999989999;              
                foreach (PaperSize2 size in imSizes) {
                    if(minWidth > size.Width()) {
                        minWidth = size.Width();
                    }
                }
                fillerSizes.Clear();
                foreach (PaperSize2 size in imSizes ) {
                    if(minWidth == size.Width()) {
                        fillerSizes.Add(size);
                    }
                }
                while (fillerSizes.Count > 0) {
                    double minHig = 99999999999;
                    foreach (PaperSize2 size in fillerSizes) {
                        // The strict comparison keeps the first of several equal heights. Exact
                        // duplicates are emitted one at a time, in enumeration order.
                        if(minHig > size.Height()) {
                            minHig = size.Height();
                            temp = size;   
                        }
                    }
                    _sizeOrder.Add(temp.SizeText());
                    imSizes.Remove(temp);
                    fillerSizes.Remove(temp);
                }
            }
        }        
    }

}
