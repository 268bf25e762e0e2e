/*
 * Keeps one shared catalogue of print services (PrintJob objects) and paper sizes, backed by
 * LayoutStore. The eager static instance loads every service into a hashtable keyed by id, and
 * loads the sizes, when the class is first used. Lookups by id or size text read those in-memory
 * tables. Writes go to the store, and only UpdateService and RemoveService also change the service
 * table. GetAllServices, GetFullServiceBy and OrderSizes read the store again instead of the
 * tables. Before GetSizeOrder returns a list, OrderSizes must have run once.
 */
using IXRIVEX.Auxiliar.Items;
using IXRIVEX.Auxiliar.Utils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRIVEX.Auxiliar.Controllers {
    public class ServicesController {
        private LocalBBDDConnection _localbbdd;

        /// <summary>
        /// Service cache keyed by id. It is filled once in the constructor, read by GetService, and
        /// changed only by UpdateService and RemoveCachedService.
        /// </summary>
        private Hashtable _allServices;
        private Hashtable _sizes;
        /// <summary>
        /// Stays null until OrderSizes first runs, so GetSizeOrder returns null before that call.
        /// </summary>
        private List<string> _sizeOrder;

        private LayoutStore _layoutStore = LayoutStore.GetInstance();        
        private AppSettings _settings;
        
        private ServicesController() {
            _localbbdd = new LocalBBDDConnection();
            _settings = AppSettings.GetInstance();
            _allServices = GetAllServices();
            _sizes = GetSizes();
        }

        /// <summary>
        /// Built once when the class is first used, so the constructor's store reads also happen
        /// only once.
        /// </summary>
        private static readonly ServicesController _instance = new ServicesController();

        public static ServicesController Controller {
            get {                
                return _instance;
            }            
        }

        public PrintJob GetService(string id) { 
            // A null or empty id returns null without touching the cache. An unknown id also gives
            // null, because the Hashtable indexer returns null for a missing key.
            if(id == null || id.Equals(string.Empty)) {
                return null;
            }
            return (PrintJob) _allServices[id];
        }

        public List<string> GetSizeOrder() {
            return _sizeOrder;
        }

        /// <summary>
        /// Maps each of Instantanea and Lote to the service whose id is held in settings. A value
        /// is null when the setting is empty or names no cached service. Ambos gets no entry.
        /// </summary>
        public Hashtable GetDefaultServices() {
            Hashtable defaultServices = new Hashtable {
                {PrintMode.Instantanea, GetService(_settings.GetValue(StringResources.Get(-108799586)))},
                {PrintMode.Lote, GetService(_settings.GetValue(StringResources.Get(-108799576)))},
            };
            return defaultServices;
        }

        public Hashtable GetAllServices() {
            Hashtable hashtable = new Hashtable();
            try {
                // Every call reads the store again. If that read throws, the error is logged and
                // the empty table created above is returned.
                hashtable = _layoutStore.LoadPagesCache();
                return hashtable;
            } catch (Exception e) {
                AppHelper.LogError(typeof(ServicesController), StringResources.Get(-108802518), e);
            }
            return hashtable;            
        }

        public Hashtable GetZoneServices(PrintMode type) {
            return _layoutStore.GetPagesByMode(type);
        }

        /// <summary>
        /// Search for a Instantanea job that shares the specified destination
        /// </summary>
        public PrintJob GetFullServiceBy(PrintJob job) {
            PrintJob foundService = null;            
            // Reads the store afresh, not the cache. The loop never breaks, so when several
            // Instantanea services share the destination the last one enumerated wins, and null
            // means none matched.
            foreach(PrintJob service in this.GetAllServices().Values) {
                if (service.GetMode().Equals(PrintMode.Instantanea) &&
                    service.GetDestination().Equals(job.GetDestination())) {
                    foundService = service;
                }
            }
            return foundService;
        }

        internal void SaveService(PrintJob service) {
            // Only the store is written, so GetService does not find this service through the
            // cache.
            _layoutStore.SavePage(service);
        }

        internal void UpdateService(PrintJob service) {
            _layoutStore.UpdatePage(service);
            // Keeps the cache in step with the store, keyed by GetId().
            _allServices[service.GetId()] = service;            
        }

        internal void DeleteService(PrintJob service) {
            _layoutStore.RemovePageEntry(service);
        }

        internal void SaveSize(PrintSize size) {
            _layoutStore.AddSize(size);
        }
        internal PrintSize GetSize(string sizeText) {
            // Reads the table loaded in the constructor, which SaveSize does not add to; an
            // unknown text returns null.
            return (PrintSize) _sizes[sizeText];
        }
        internal Hashtable GetSizes() {
            return _layoutStore.GetSizes();
        }        

        internal void RemoveCachedService(string id) {
            _allServices.Remove(id);
        }

        /// <summary>
        /// Removes the service from the store and from the cache.
        /// </summary>
        internal void RemoveService(PrintJob service) {
            // The store entry is removed first and the cached entry after it.
            DeleteService(service);
            RemoveCachedService(service.GetId());
        }

        /// <summary>
        /// Returns {marginX, marginY, width, height}, centring an inner box in an outer one. Each
        /// margin is half the difference rounded to two decimals. For outer 10x15 and inner 10x12
        /// the X margin is 0, so the result is {0, 0, 10, 15}.
        /// </summary>
        internal static double[] NormalizeRange(double outerWidth, double outerHeight, double innerWidth, double innerHeight) {
            double marginWidth = Math.Round((outerWidth - innerWidth) * 100) / 100 / 2;
            double marginHeight = Math.Round((outerHeight - innerHeight) * 100) / 100 / 2;

            // When both margins are nonzero and one is negative, the inner box is tried rotated.
            // Example: outer 10x15, inner 12x8 gives margins -1 and 3.5, and rotated (10-8)/2=1
            // and (15-12)/2=1.5, returning {1, 1.5, 8, 12}. The rotated margins are returned
            // without being checked again.
            if(!(marginWidth == 0 || marginHeight == 0)) {
                if (marginWidth < 0 || marginHeight < 0) {
                    marginWidth = Math.Round((outerWidth - innerHeight) * 100) / 100 / 2;
                    marginHeight = Math.Round((outerHeight - innerWidth) * 100) / 100 / 2;
                    return new double[] { marginWidth, marginHeight, innerHeight, innerWidth };
                }
            }
            if (marginWidth > 0 && marginHeight > 0) {
                return new double[] { marginWidth, marginHeight, innerWidth, innerHeight };
            }
            // Reached when a margin is zero, or negative while the other is zero; the whole outer
            // box is used with no margins.
            return new double[] { 0, 0, outerWidth, outerHeight };
        }

        public static string SearchSize(PrintJob job) {
            // The secondary labels are checked first, so a paper name matching both lists gets the
            // first result. A name matching neither gives null.
            if (IsInArray(TextResources.SecondaryLabels, job.GetPaperName())) {
                return StringResources.Get(-108802086);
            } else if (IsInArray(TextResources.PrimaryLabels, job.GetPaperName())) {
                return StringResources.Get(-108802066);
            }
            return null;
        }
        
        public static bool IsInArray(string[] haystack, string paper) {
            foreach(string needle in haystack) {
                // A substring test, so one label inside a longer paper name counts as a match.
                // With an empty haystack the result is false. A null paper throws as soon as a
                // label is tested.
                if (paper.Contains(needle)) return true;
            }
            return false;
        }

        public void OrderSizes() {            
            List<PrintSize> pendingSizes = new List<PrintSize>();
            List<PrintSize> sameWidthSizes = new List<PrintSize>();
            // A placeholder only; each pass of the inner loop below sets it before use.
            PrintSize smallest = new PrintSize(StringResources.Get(-108802062));

            try {
                // On the first call _sizeOrder is null, so Clear throws and the catch creates the
                // list; later calls empty it instead.
                _sizeOrder.Clear();
            }catch (Exception) {
                _sizeOrder = new List<string>();
            }

            // Reads the sizes from the store, not from the table loaded in the constructor.
            foreach (PrintSize mediaSize in GetSizes().Values) {                
                pendingSizes.Add(mediaSize);
            }                        

            // Sorts by width ascending, then by height within equal widths. For A 10x20, B 10x15
            // and C 8x30, C goes first as the only width 8, then B and A. Widths are compared by
            // exact equality.
            while (pendingSizes.Count > 0) {                
                double minWidth = 99999989999;              
                foreach (PrintSize size in pendingSizes) {
                    if(minWidth > size.Width()) {
                        minWidth = size.Width();
                    }
                }
                sameWidthSizes.Clear();
                foreach (PrintSize size in pendingSizes ) {
                    if(minWidth == size.Width()) {
                        sameWidthSizes.Add(size);
                    }
                }
                while (sameWidthSizes.Count > 0) {
                    // The strict comparison means that among equal heights the size enumerated
                    // first is taken. The others follow in later passes.
                    double minHeight = 99999999999;
                    foreach (PrintSize size in sameWidthSizes) {
                        if(minHeight > size.Height()) {
                            minHeight = size.Height();
                            smallest = size;   
                        }
                    }
                    _sizeOrder.Add(smallest.SizeText());
                    pendingSizes.Remove(smallest);
                    sameWidthSizes.Remove(smallest);
                }
            }
        }        
    }

}
