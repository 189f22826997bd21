/*
 * Holds shared forms state for the app: a cached task count, two lazily created listings, a push
 * notification token and a currency table parsed from embedded JSON. Poll picks one of three web
 * services based on user settings and writes the result into TaskCount, whose setter publishes a
 * TaskCountMessage through the MvvmCross messenger. The PA and newer-server paths also publish the
 * owned and available counts. A logout message, unless it only switches repository, stops polling,
 * zeroes the count and clears both listings. Notification subscription branches on server version,
 * and UnsubscribeNotification later checks the token stored by the older path.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.PAForms;
using MvvmCross;
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Session;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form
{
    public class FormManager : IFormManager
    {
        /// <summary>
        /// Shape of the JSON carried in the Message of a TaskClaimable notification.
        /// GetContentForNotification and IsUrgentForNotification deserialize into it with Json.NET,
        /// which matches property names without regard to case.
        /// </summary>
        public class TaskClaimableNotificationMessage
        {
            public string Message { get; set; }
            /// <summary>
            /// Compared with (int)TaskPriority.Urgent in IsUrgentForNotification. A payload with no
            /// priority leaves it at the int default of 0, which counts as urgent only if Urgent is
            /// 0.
            /// </summary>
            public int Priority { get; set; }
        }

        #region Constructors
        /// <summary>
        /// Built on first use of the class. The field initializers and the constructor resolve
        /// IMvxMessenger from the IoC container at that moment, so the container must be set up
        /// before anything touches FormManager.
        /// </summary>
        static readonly FormManager Manager = new FormManager();

        /// <summary>
        /// Every instance, not only the one behind Instance, registers its own logout handler and
        /// builds its own currency table.
        /// </summary>
        public FormManager()
        {
            // The subscription token returned here is discarded, so this handler is never removed.
            // Strong makes the messenger hold the handler by a strong reference rather than a weak
            // one.
            Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Subscribe<LogoutMessage>((LogoutMessage message) =>
            {
                // A repository switch leaves polling, the count and both listings as they were.
                if (message.IsSwitchingRepository)
                {
                    return;
                }

                PollTaskCountOperation.StopPolling();
                // Writes the field instead of TaskCount, so no TaskCountMessage is published for
                // this reset. Subscribers keep showing the last count until TaskCount is next
                // assigned.
                _taskCount = 0;
                // The listings are only created when the shared getters are first read, so either
                // may still be null here. They are cleared in place, not discarded, so the getters
                // keep returning the same instances after logout.
                if (_sharedListing != null)
                {
                    _sharedListing.ClearListing(false);
                }
                if (_sharedWorkerResumeListing != null)
                {
                    _sharedWorkerResumeListing.ClearListing(false);
                }
            }, MvvmCross.Plugin.Messenger.MvxReference.Strong);

            // Runs after the logout subscription and fills FormsCurrencies before the constructor
            // returns. Any instance therefore starts with the full table.
            InitializeFormsCurrencies();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Backing fields for the lazy getters below. The logout handler also reads them, without
        /// taking the lock the getters use.
        /// </summary>
        private MainInstanceListing _sharedListing;
        private WorkerResumeListing _sharedWorkerResumeListing;

        /// <summary>
        /// Returns one worker resume listing for the life of this manager, creating it on the first
        /// read.
        /// </summary>
        public WorkerResumeListing SharedWorkerResumeListing {
            get
            {
                // Locks on the manager itself so that two threads reading at once create only one
                // listing. SharedMainInstanceListing takes the same lock.
                lock (this)
                {
                    if (_sharedWorkerResumeListing == null)
                    {
                        // The default task sort is read from the local user settings only at
                        // creation and cast by numeric value to the listing's SortType. Later
                        // changes to that setting do not reach a listing that already exists.
                        _sharedWorkerResumeListing = new WorkerResumeListing()
                        {
                            CurrentSortType = (Listing.Forms.SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksSort
                        };
                    }
                    return _sharedWorkerResumeListing;
                }
            }
        }

        /// <summary>
        /// Created on first read with no settings applied, under the same lock as the worker resume
        /// listing. The logout handler clears it but keeps the instance.
        /// </summary>
        public MainInstanceListing SharedMainInstanceListing {
            get
            {
                lock (this)
                {
                    if (_sharedListing == null)
                    {
                        _sharedListing = new MainInstanceListing();
                    }
                    return _sharedListing;
                }
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the messenger is resolved before
        /// the logout handler or the TaskCount setter can use it.
        /// </summary>
        private readonly MvvmCross.Plugin.Messenger.IMvxMessenger _messenger = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>();

        /// <summary>
        /// The shared instance callers use. It is the object the static initializer above creates.
        /// </summary>
        public static FormManager Instance { get { return Manager; } }


        private int _taskCount;

        /// <summary>
        /// Every assignment publishes a TaskCountMessage carrying the new value, even when the
        /// value has not changed. For example, two polls that both return 3 publish twice.
        /// </summary>
        public int TaskCount
        {
            get { return _taskCount; }
            set
            {
                _taskCount = value;
                _messenger.Publish(new TaskCountMessage(this) { Count = value });
            }
        }
        // Repository to talk with backend database
        private FormServerRepository _repository = new FormServerRepository();
        #endregion

        #region Public Methods
        public Dictionary<string, int> grouptopic = new Dictionary<string, int>();

        /// <summary>
        /// Embedded currency table as a JSON array. Each entry has a code, an id, an inBrainTree
        /// flag, a display name and a symbol, and some also carry mu, symbolInEdit or hidden. The
        /// ids run 0 to 184 in listed order, but the codes are not strictly alphabetical (BYR sits
        /// near the end), so lookups must go by id, not by code order. Several symbols are a single
        /// space.
        /// </summary>
        private string _currencyListJson = @"
[{""code"":""AED"",""id"":0,""inBrainTree"":true,""currency"":""UAE Dirham"",""symbol"":""د.إ""},
{""code"":""AFN"",""id"":1,""inBrainTree"":false,""currency"":""Afghani"",""symbol"":""؋""},
{""code"":""ALL"",""id"":2,""inBrainTree"":true,""currency"":""Lek"",""symbol"":""Lek""},
{""code"":""AMD"",""id"":3,""inBrainTree"":true,""currency"":""Armenian Dram"",""symbol"":""Դ""},
{""code"":""ANG"",""id"":4,""inBrainTree"":true,""currency"":""Netherlands Antillian Guilder"",""symbol"":""ƒ""},
{""code"":""AOA"",""id"":5,""inBrainTree"":true,""currency"":""Kwanza, Angola"",""symbol"":""Kz""},
{""code"":""ARS"",""id"":6,""inBrainTree"":true,""currency"":""Argentine Peso"",""symbol"":""$""},
{""code"":""AUD"",""id"":7,""inBrainTree"":true,""currency"":""Australian Dollar"",""symbol"":""$""},
{""code"":""AWG"",""id"":8,""inBrainTree"":true,""currency"":""Aruban Guilder"",""symbol"":""Af.""},
{""code"":""AZN"",""id"":9,""inBrainTree"":true,""currency"":""Azerbaijan Manat"",""symbol"":""ман""},
{""code"":""BAM"",""id"":10,""inBrainTree"":true,""currency"":""Conv. Marks, Bosnia and Herz."",""symbol"":""KM""},
{""code"":""BBD"",""id"":11,""inBrainTree"":true,""currency"":""Barbados Dollar"",""symbol"":""$""},
{""code"":""BDT"",""id"":12,""inBrainTree"":true,""currency"":""Taka, Bangladesh"",""symbol"":""Tk""},
{""code"":""BGN"",""id"":13,""inBrainTree"":true,""currency"":""Bulgarian Lev"",""symbol"":""лв""},
{""code"":""BHD"",""id"":14,""inBrainTree"":true,""currency"":""Bahraini Dinar"",""symbol"":""د.ب."",""symbolInEdit"":"".د.ب"",""mu"":3},
{""code"":""BIF"",""id"":15,""inBrainTree"":true,""currency"":""Burundi Franc"",""symbol"":""FBu"",""mu"":0},
{""code"":""BMD"",""id"":16,""inBrainTree"":true,""currency"":""Bermudian Dollar"",""symbol"":""Bd$""},
{""code"":""BND"",""id"":17,""inBrainTree"":true,""currency"":""Brunei Dollar"",""symbol"":""$""},
{""code"":""BOB"",""id"":18,""inBrainTree"":true,""currency"":""Boliviano, Bolivia"",""symbol"":""$b""},
{""code"":""BOV"",""id"":19,""inBrainTree"":false,""currency"":""Mvdol, Bolivia"",""symbol"":""$b""},
{""code"":""BRL"",""id"":20,""inBrainTree"":true,""currency"":""Brazilian Real"",""symbol"":""R$ ""},
{""code"":""BSD"",""id"":21,""inBrainTree"":true,""currency"":""Bahamian Dollar"",""symbol"":""$""},
{""code"":""BTN"",""id"":22,""inBrainTree"":false,""currency"":""Ngultrum, Bhutan"",""symbol"":""Nu.""},
{""code"":""BWP"",""id"":23,""inBrainTree"":true,""currency"":""Pula, Botswana"",""symbol"":""P""},
{""code"":""BYN"",""id"":24,""inBrainTree"":true,""currency"":""Belarussian Ruble"",""symbol"":""p."",""mu"":2},
{""code"":""BZD"",""id"":25,""inBrainTree"":true,""currency"":""Belize Dollar"",""symbol"":""Bz$""},
{""code"":""CAD"",""id"":26,""inBrainTree"":true,""currency"":""Canadian Dollar"",""symbol"":""$""},
{""code"":""CDF"",""id"":27,""inBrainTree"":false,""currency"":""Congolese Franc"",""symbol"":""FC""},
{""code"":""CFA"",""id"":28,""inBrainTree"":false,""currency"":""West African CFA franc"",""symbol"":""CFA""},
{""code"":""CHE"",""id"":29,""inBrainTree"":false,""currency"":""WIR Euro, Switzerland"",""symbol"":"" ""},
{""code"":""CHF"",""id"":30,""inBrainTree"":true,""currency"":""Swiss Franc"",""symbol"":""CHF""},
{""code"":""CHW"",""id"":31,""inBrainTree"":false,""currency"":""WIR Franc, Switzerland"",""symbol"":"" ""},
{""code"":""CLF"",""id"":32,""inBrainTree"":false,""currency"":""Unidades de fomento, Chile"",""symbol"":""UF"",""mu"":4},
{""code"":""CLP"",""id"":33,""inBrainTree"":true,""currency"":""Chilean Peso"",""symbol"":""$"",""mu"":0},
{""code"":""CNH"",""id"":34,""inBrainTree"":false,""currency"":""Yuan"",""symbol"":""¥""},
{""code"":""CNY"",""id"":35,""inBrainTree"":true,""currency"":""Yuan Renminbi"",""symbol"":""¥""},
{""code"":""COP"",""id"":36,""inBrainTree"":true,""currency"":""Colombian Peso"",""symbol"":""$""},
{""code"":""COU"",""id"":37,""inBrainTree"":false,""currency"":""Unidad de Valor Real, Colombia"",""symbol"":""$""},
{""code"":""CRC"",""id"":38,""inBrainTree"":true,""currency"":""Costa Rican Colon"",""symbol"":""₡""},
{""code"":""CUC"",""id"":39,""inBrainTree"":false,""currency"":""Peso Convertible, Cuba"",""symbol"":""CUC$""},
{""code"":""CUP"",""id"":40,""inBrainTree"":false,""currency"":""Cuban Peso"",""symbol"":""₱""},
{""code"":""CVE"",""id"":41,""inBrainTree"":true,""currency"":""Cape Verde Escudo"",""symbol"":""$"",""mu"":0},
{""code"":""CZK"",""id"":42,""inBrainTree"":true,""currency"":""Czech Koruna"",""symbol"":""Kč""},
{""code"":""DJF"",""id"":43,""inBrainTree"":true,""currency"":""Djibouti Franc"",""symbol"":""Fdj"",""mu"":0},
{""code"":""DKK"",""id"":44,""inBrainTree"":true,""currency"":""Danish Krone"",""symbol"":""kr""},
{""code"":""DOP"",""id"":45,""inBrainTree"":true,""currency"":""Dominican Peso"",""symbol"":""RD$""},
{""code"":""DZD"",""id"":46,""inBrainTree"":true,""currency"":""Algerian Dinar"",""symbol"":""د.ج""},
{""code"":""EEK"",""id"":47,""inBrainTree"":true,""currency"":""Kroon, Estonia"",""symbol"":""kr""},
{""code"":""EGP"",""id"":48,""inBrainTree"":true,""currency"":""Egyptian pound"",""symbol"":""£""},
{""code"":""ERN"",""id"":49,""inBrainTree"":true,""currency"":""Nakfa, Eritrea"",""symbol"":""Nfk""},
{""code"":""ETB"",""id"":50,""inBrainTree"":true,""currency"":""Ethiopian Birr"",""symbol"":""Br""},
{""code"":""EUR"",""id"":51,""inBrainTree"":true,""currency"":""Euro"",""symbol"":""€""},
{""code"":""FJD"",""id"":52,""inBrainTree"":true,""currency"":""Fiji Dollar"",""symbol"":""$""},
{""code"":""FKP"",""id"":53,""inBrainTree"":true,""currency"":""Falkland Islands Pound"",""symbol"":""£""},
{""code"":""GBP"",""id"":54,""inBrainTree"":true,""currency"":""Pound Sterling"",""symbol"":""£""},
{""code"":""GEL"",""id"":55,""inBrainTree"":true,""currency"":""Lari, Georgia"",""symbol"":""£""},
{""code"":""GHS"",""id"":56,""inBrainTree"":true,""currency"":""Cedi, Ghana"",""symbol"":""GH₵""},
{""code"":""GIP"",""id"":57,""inBrainTree"":true,""currency"":""Gibraltar Pound"",""symbol"":""£""},
{""code"":""GMD"",""id"":58,""inBrainTree"":true,""currency"":""Dalasi, Gambia"",""symbol"":""D""},
{""code"":""GNF"",""id"":59,""inBrainTree"":true,""currency"":""Guinea Franc"",""symbol"":""FG"",""mu"":0},
{""code"":""GTQ"",""id"":60,""inBrainTree"":true,""currency"":""Quetzal, Guatemala"",""symbol"":""Q""},
{""code"":""GYD"",""id"":61,""inBrainTree"":true,""currency"":""Guyana Dollar"",""symbol"":""G$""},
{""code"":""HKD"",""id"":62,""inBrainTree"":true,""currency"":""Hong Kong Dollar"",""symbol"":""$""},
{""code"":""HNL"",""id"":63,""inBrainTree"":true,""currency"":""Lempira, Honduras"",""symbol"":""L""},
{""code"":""HRK"",""id"":64,""inBrainTree"":true,""currency"":""Croatian Kuna"",""symbol"":""kn""},
{""code"":""HTG"",""id"":65,""inBrainTree"":true,""currency"":""Gourde, Haiti"",""symbol"":""G""},
{""code"":""HUF"",""id"":66,""inBrainTree"":true,""currency"":""Forint, Hungary"",""symbol"":""Ft""},
{""code"":""IDR"",""id"":67,""inBrainTree"":true,""currency"":""Rupiah, Indonesia"",""symbol"":""Rp""},
{""code"":""ILS"",""id"":68,""inBrainTree"":true,""currency"":""New Israeli Shekel"",""symbol"":""₪""},
{""code"":""INR"",""id"":69,""inBrainTree"":true,""currency"":""Indian Rupee"",""symbol"":""र""},
{""code"":""IQD"",""id"":70,""inBrainTree"":false,""currency"":""Iraqi Dinar"",""symbol"":""ع.د"",""mu"":3},
{""code"":""IRR"",""id"":71,""inBrainTree"":true,""currency"":""Iranian Rial"",""symbol"":""﷼""},
{""code"":""ISK"",""id"":72,""inBrainTree"":true,""currency"":""Iceland Krona"",""symbol"":""kr"",""mu"":0},
{""code"":""JMD"",""id"":73,""inBrainTree"":true,""currency"":""Jamaican Dollar"",""symbol"":""J$""},
{""code"":""JOD"",""id"":74,""inBrainTree"":false,""currency"":""Jordanian Dinar"",""symbol"":""دينار"",""mu"":3},
{""code"":""JPY"",""id"":75,""inBrainTree"":true,""currency"":""Japanese Yen"",""symbol"":""¥"",""mu"":0},
{""code"":""KES"",""id"":76,""inBrainTree"":true,""currency"":""Kenyan Shilling"",""symbol"":""KSh""},
{""code"":""KGS"",""id"":77,""inBrainTree"":true,""currency"":""Som, Kyrgyzstan"",""symbol"":""лв""},
{""code"":""KHR"",""id"":78,""inBrainTree"":true,""currency"":""Riel, Cambodia"",""symbol"":""៛""},
{""code"":""KMF"",""id"":79,""inBrainTree"":true,""currency"":""Comoro Franc"",""symbol"":""CF"",""mu"":0},
{""code"":""KPW"",""id"":80,""inBrainTree"":true,""currency"":""North Korean Won"",""symbol"":""₩""},
{""code"":""KRW"",""id"":81,""inBrainTree"":true,""currency"":""Won, South Korea"",""symbol"":""₩"",""mu"":0},
{""code"":""KWD"",""id"":82,""inBrainTree"":false,""currency"":""Kuwait Dinar"",""symbol"":""K.D."",""mu"":3},
{""code"":""KYD"",""id"":83,""inBrainTree"":true,""currency"":""Cayman Islands Dollar"",""symbol"":""$""},
{""code"":""KZT"",""id"":84,""inBrainTree"":true,""currency"":""Tenge, Kazakhstan"",""symbol"":""лв""},
{""code"":""LAK"",""id"":85,""inBrainTree"":true,""currency"":""Kip, Laos"",""symbol"":""₭""},
{""code"":""LBP"",""id"":86,""inBrainTree"":true,""currency"":""Lebanon Pound"",""symbol"":""£""},
{""code"":""LKR"",""id"":87,""inBrainTree"":true,""currency"":""Sri Lanka Rupee"",""symbol"":""₨""},
{""code"":""LRD"",""id"":88,""inBrainTree"":true,""currency"":""Liberian Dollar"",""symbol"":""$""},
{""code"":""LSL"",""id"":89,""inBrainTree"":true,""currency"":""Loti, Lesotho"",""symbol"":""L""},
{""code"":""LTL"",""id"":90,""inBrainTree"":true,""currency"":""Lithuanian Litas"",""symbol"":""Lt""},
{""code"":""LVL"",""id"":91,""inBrainTree"":true,""currency"":""Latvian Lats"",""symbol"":""Ls""},
{""code"":""LYD"",""id"":92,""inBrainTree"":false,""currency"":""Libyan Dinar"",""symbol"":""LD"",""mu"":3},
{""code"":""MAD"",""id"":93,""inBrainTree"":true,""currency"":""Moroccan Dirham"",""symbol"":""درهم""},
{""code"":""MDL"",""id"":94,""inBrainTree"":true,""currency"":""Moldovan Leu"",""symbol"":""L""},
{""code"":""MGA"",""id"":95,""inBrainTree"":false,""currency"":""Malagasy Ariary"",""symbol"":""Ar"",""mu"":0},
{""code"":""MKD"",""id"":96,""inBrainTree"":true,""currency"":""Macedonian Denar"",""symbol"":""ден""},
{""code"":""MMK"",""id"":97,""inBrainTree"":true,""currency"":""Kyat, Myanmar"",""symbol"":""K""},
{""code"":""MNT"",""id"":98,""inBrainTree"":true,""currency"":""Mongolian Tugrik"",""symbol"":""₮""},
{""code"":""MOP"",""id"":99,""inBrainTree"":true,""currency"":""Macanese Pataca"",""symbol"":""MOP$""},
{""code"":""MRO"",""id"":100,""inBrainTree"":false,""currency"":""Mauritian Ouguiya"",""symbol"":""UM""},
{""code"":""MUR"",""id"":101,""inBrainTree"":true,""currency"":""Mauritius Rupee"",""symbol"":""Rs""},
{""code"":""MVR"",""id"":102,""inBrainTree"":true,""currency"":""Maldivian Rufiyaa"",""symbol"":""Rf""},
{""code"":""MWK"",""id"":103,""inBrainTree"":true,""currency"":""Malawian Kwacha"",""symbol"":""MK""},
{""code"":""MXN"",""id"":104,""inBrainTree"":true,""currency"":""Mexican Peso"",""symbol"":""$""},
{""code"":""MXV"",""id"":105,""inBrainTree"":false,""currency"":""Mexican Unidad de Inversion"",""symbol"":""UDI""},
{""code"":""MYR"",""id"":106,""inBrainTree"":true,""currency"":""Malaysian Ringgit"",""symbol"":""RM""},
{""code"":""MZN"",""id"":107,""inBrainTree"":false,""currency"":""Mozambican Metical"",""symbol"":""MT""},
{""code"":""NA"",""id"":108,""inBrainTree"":false,""currency"":""N/A"",""symbol"":"" ""},
{""code"":""NAD"",""id"":109,""inBrainTree"":true,""currency"":""Namibia Dollar"",""symbol"":""$""},
{""code"":""NGN"",""id"":110,""inBrainTree"":true,""currency"":""Naira, Nigeria"",""symbol"":""₦""},
{""code"":""NIO"",""id"":111,""inBrainTree"":true,""currency"":""Córdoba, Nicaragua"",""symbol"":""C$""},
{""code"":""NOK"",""id"":112,""inBrainTree"":true,""currency"":""Norwegian Krone"",""symbol"":""kr""},
{""code"":""NPR"",""id"":113,""inBrainTree"":true,""currency"":""Nepalese Rupee"",""symbol"":""₨""},
{""code"":""NZD"",""id"":114,""inBrainTree"":true,""currency"":""New Zealand Dollar"",""symbol"":""$""},
{""code"":""OMR"",""id"":115,""inBrainTree"":false,""currency"":""Rial Omani, Oman"",""symbol"":""ريال"",""mu"":3},
{""code"":""PAB"",""id"":116,""inBrainTree"":true,""currency"":""Balboa, Panama"",""symbol"":""B/""},
{""code"":""PEN"",""id"":117,""inBrainTree"":true,""currency"":""Nuevo Sol, Peru"",""symbol"":""S/""},
{""code"":""PGK"",""id"":118,""inBrainTree"":true,""currency"":""Kina, Papua New Guinea"",""symbol"":""K""},
{""code"":""PHP"",""id"":119,""inBrainTree"":true,""currency"":""Philippine Peso"",""symbol"":""Php""},
{""code"":""PKR"",""id"":120,""inBrainTree"":true,""currency"":""Pakistan Rupee"",""symbol"":""₨""},
{""code"":""PLN"",""id"":121,""inBrainTree"":true,""currency"":""Zloty, Poland"",""symbol"":""zł""},
{""code"":""PYG"",""id"":122,""inBrainTree"":true,""currency"":""Guarani, Paraguay"",""symbol"":""Gs"",""mu"":0},
{""code"":""QAR"",""id"":123,""inBrainTree"":true,""currency"":""Qatar Rial"",""symbol"":""﷼""},
{""code"":""RON"",""id"":124,""inBrainTree"":true,""currency"":""New Leu, Romania"",""symbol"":""lei""},
{""code"":""RSD"",""id"":125,""inBrainTree"":true,""currency"":""Serbian Dinar"",""symbol"":""Дин.""},
{""code"":""RUB"",""id"":126,""inBrainTree"":true,""currency"":""Russian Ruble"",""symbol"":""руб""},
{""code"":""RWF"",""id"":127,""inBrainTree"":true,""currency"":""Rwandan Franc "",""symbol"":""FRw"",""mu"":0},
{""code"":""SAR"",""id"":128,""inBrainTree"":true,""currency"":""Saudi Riyal"",""symbol"":""﷼""},
{""code"":""SBD"",""id"":129,""inBrainTree"":true,""currency"":""Solomon Islands Dollar"",""symbol"":""SI$""},
{""code"":""SCR"",""id"":130,""inBrainTree"":true,""currency"":""Seychelles Rupee"",""symbol"":""₨""},
{""code"":""SDG"",""id"":131,""inBrainTree"":false,""currency"":""Sudanese Pound"",""symbol"":""£""},
{""code"":""SEK"",""id"":132,""inBrainTree"":true,""currency"":""Swedish Krona"",""symbol"":""kr""},
{""code"":""SGD"",""id"":133,""inBrainTree"":true,""currency"":""Singapore Dollar"",""symbol"":""$""},
{""code"":""SHP"",""id"":134,""inBrainTree"":true,""currency"":""Saint Helena Pound"",""symbol"":""£""},
{""code"":""SLL"",""id"":135,""inBrainTree"":true,""currency"":""Leone, Sierra Leone"",""symbol"":""Le""},
{""code"":""SOS"",""id"":136,""inBrainTree"":true,""currency"":""Somali Shilling"",""symbol"":""S""},
{""code"":""SRD"",""id"":137,""inBrainTree"":false,""currency"":""Surinam Dollar"",""symbol"":""$""},
{""code"":""STD"",""id"":138,""inBrainTree"":true,""currency"":""Dobra, São Tome and Principe"",""symbol"":""Db""},
{""code"":""SVC"",""id"":139,""inBrainTree"":true,""currency"":""El Salvador Colon"",""symbol"":""$""},
{""code"":""SYP"",""id"":140,""inBrainTree"":true,""currency"":""Syrian Pound"",""symbol"":""£""},
{""code"":""SZL"",""id"":141,""inBrainTree"":true,""currency"":""Lilangeni, Swaziland"",""symbol"":""L""},
{""code"":""THB"",""id"":142,""inBrainTree"":true,""currency"":""Baht, Thailand"",""symbol"":""฿""},
{""code"":""TJS"",""id"":143,""inBrainTree"":false,""currency"":""Somoni, Tajikistan"",""symbol"":""SM""},
{""code"":""TMT"",""id"":144,""inBrainTree"":false,""currency"":""Manat, Turkmenistan"",""symbol"":""m""},
{""code"":""TND"",""id"":145,""inBrainTree"":false,""currency"":""Tunisian Dollar"",""symbol"":""DT"",""mu"":3},
{""code"":""TOP"",""id"":146,""inBrainTree"":true,""currency"":""Pa'anga, Tonga"",""symbol"":""DT""},
{""code"":""TRY"",""id"":147,""inBrainTree"":true,""currency"":""Turkish Lira"",""symbol"":""TL""},
{""code"":""TTD"",""id"":148,""inBrainTree"":true,""currency"":""Trinidad and Tobago Dollar"",""symbol"":""TT$""},
{""code"":""TWD"",""id"":149,""inBrainTree"":true,""currency"":""New Taiwan Dollar"",""symbol"":""NT$""},
{""code"":""TVD"",""id"":150,""inBrainTree"":false,""currency"":""Tuvaluan Dollar"",""symbol"":""$""},
{""code"":""TZS"",""id"":151,""inBrainTree"":true,""currency"":""Tanzanian Shilling "",""symbol"":""TSh""},
{""code"":""UAH"",""id"":152,""inBrainTree"":true,""currency"":""Hryvnia, Ukraine"",""symbol"":""₴""},
{""code"":""UGX"",""id"":153,""inBrainTree"":true,""currency"":""Ugandan Shilling "",""symbol"":""Ush""},
{""code"":""USD"",""id"":154,""inBrainTree"":true,""currency"":""US Dollar"",""symbol"":""$""},
{""code"":""USN"",""id"":155,""inBrainTree"":false,""currency"":""US Dollar (next day)"",""symbol"":""$""},
{""code"":""USS"",""id"":156,""inBrainTree"":false,""currency"":""US Dollar (same day)"",""symbol"":""$""},
{""code"":""UYI"",""id"":157,""inBrainTree"":false,""currency"":""Peso en Unidades Indexadas (UY)"",""symbol"":""$U"",""mu"":0},
{""code"":""UYU"",""id"":158,""inBrainTree"":true,""currency"":""Peso, Uruguay"",""symbol"":""$""},
{""code"":""UZS"",""id"":159,""inBrainTree"":true,""currency"":""Uzbekistan Sum"",""symbol"":""лв""},
{""code"":""VEF"",""id"":160,""inBrainTree"":true,""currency"":""Bolivar, Venezuela"",""symbol"":""Bs""},
{""code"":""VND"",""id"":161,""inBrainTree"":true,""currency"":""Dong, Vietnam"",""symbol"":""₫"",""mu"":0},
{""code"":""VUV"",""id"":162,""inBrainTree"":true,""currency"":""Vatu, Vanuatu"",""symbol"":""VT"",""mu"":0},
{""code"":""WST"",""id"":163,""inBrainTree"":true,""currency"":""Tala, Samoa"",""symbol"":""WS$""},
{""code"":""XAF"",""id"":164,""inBrainTree"":true,""currency"":""CFA Franc BEAC"",""symbol"":""FCFA"",""mu"":0},
{""code"":""XAG"",""id"":165,""inBrainTree"":false,""currency"":""Silver"",""symbol"":""Ag""},
{""code"":""XAU"",""id"":166,""inBrainTree"":false,""currency"":""Gold"",""symbol"":""Au""},
{""code"":""XBA"",""id"":167,""inBrainTree"":false,""currency"":""European Composite Unit (EURCO)"",""symbol"":"" ""},
{""code"":""XBB"",""id"":168,""inBrainTree"":false,""currency"":""European Monetary Unit (E.M.U. XBB)"",""symbol"":"" ""},
{""code"":""XBC"",""id"":169,""inBrainTree"":false,""currency"":""European Unit of Account 9"",""symbol"":"" ""},
{""code"":""XBD"",""id"":170,""inBrainTree"":false,""currency"":""European Unit of Account 17"",""symbol"":"" ""},
{""code"":""XCD"",""id"":171,""inBrainTree"":true,""currency"":""East Caribbean Dollar"",""symbol"":""EC$""},
{""code"":""XDR"",""id"":172,""inBrainTree"":false,""currency"":""I.M.F. SDR"",""symbol"":"" ""},
{""code"":""XFU"",""id"":173,""inBrainTree"":false,""currency"":""UIC Franc"",""symbol"":"" ""},
{""code"":""XOF"",""id"":174,""inBrainTree"":true,""currency"":""CFA Franc BCEAO"",""symbol"":""CFA"",""mu"":0},
{""code"":""XPD"",""id"":175,""inBrainTree"":false,""currency"":""Palladium"",""symbol"":"" ""},
{""code"":""XPF"",""id"":176,""inBrainTree"":true,""currency"":""CFP Franc"",""symbol"":""F"",""mu"":0},
{""code"":""XPT"",""id"":177,""inBrainTree"":false,""currency"":""Platinum"",""symbol"":"" ""},
{""code"":""XSU"",""id"":178,""inBrainTree"":false,""currency"":""SUCRE"",""symbol"":"" ""},
{""code"":""XUA"",""id"":179,""inBrainTree"":false,""currency"":""ABD Unit of Account"",""symbol"":"" ""},
{""code"":""YER"",""id"":180,""inBrainTree"":true,""currency"":""Yemeni Rial"",""symbol"":""﷼""},
{""code"":""ZAR"",""id"":181,""inBrainTree"":true,""currency"":""South African Rand"",""symbol"":""R""},
{""code"":""ZMK"",""id"":182,""inBrainTree"":true,""currency"":""Zambian Kwacha"",""symbol"":""ZK""},
{""code"":""BYR"",""id"":183,""inBrainTree"":false,""currency"":""Belarussian Ruble"",""symbol"":""p."",""mu"":0},
{""code"":""ZWL"",""hidden"":true,""id"":184,""inBrainTree"":false,""currency"":""Zimbabwe Dollar"",""symbol"":""Z$""}]";

        /// <summary>
        /// Keyed by each entry's id. The property is get-only, so every caller shares one
        /// dictionary, which InitializeFormsCurrencies clears and refills in place.
        /// </summary>
        public Dictionary<int, FormsCurrency> FormsCurrencies { get; } = new Dictionary<int, FormsCurrency>();

        /// <summary>
        /// Chooses the count source from user settings. PA users get the PA task-count service,
        /// form users on servers of version 100 and up get the user service with all fields, and
        /// all others count worker resumes. The done callback runs only on the worker resume path,
        /// after its response, whether or not it failed; the early return and the other two paths
        /// never call it.
        /// </summary>
        public void Poll(Action done = null)
        {
            // Nothing is sent unless the user is form logged in or is a PA user. For example, a PA
            // user who is not form logged in still gets past this check.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                return;
            }
            // IsPA is tested first, so a user who is both PA and form logged in takes the PA path.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                // The response of this service is read as TaskCountDC in TaskCountReceived, the
                // same as the user service below.
                GetPAMyTaskCountWS webService = new GetPAMyTaskCountWS();
                webService.AddResponseCallback((response) =>
                {
                    TaskCountReceived(response);
                });
                webService.Send();
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp)
            {
                // Only the session id of the first logged-in form server is sent with this
                // request.
                var webService = new GetUserWS()
                {
                    Sid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid,
                    UserFields = "all",
                    ShouldShowAlert = false
                };
                webService.AddResponseCallback((response) =>
                {
                    TaskCountReceived(response);
                });
                webService.Send();
            }
            else
            {
                GetWorkerResumesWS webService = new GetWorkerResumesWS()
                {
                    WorkerResumeFields = "",
                    Limit = -1,
                    ShouldShowAlert = false
                };
                webService.AddResponseCallback((response) =>
                {
                    if (!response.HasError)
                    {
                        // Prefers the server's TotalCount and falls back to the number of records
                        // returned. For example, TotalCount null with 7 records gives 7. On an
                        // error response TaskCount keeps its previous value and no message is
                        // published.
                        TaskCount = response.ResponseData.TotalCount ?? response.ResponseData.WorkerResumeDCList.Count;
                    }
                    // Runs on success and failure alike; on success it runs after TaskCount has
                    // been set.
                    done?.Invoke();
                });
                webService.Send();
            }
        }

        /// <summary>
        /// Shared by the PA and user service callbacks; the type constraint lets both response
        /// types be read as TaskCountDC. It does not check HasError, so a null ResponseData sets
        /// TaskCount to 0 and publishes zero for both counts.
        /// </summary>
        private void TaskCountReceived<T>(IWebService<T> response) where T : TaskCountDC
        {
            // Assigning TaskCount publishes TaskCountMessage with the owned count first, then the
            // message below carries both counts. For example, 4 owned and 9 available gives
            // TaskCount 4 and a second message holding 4 and 9.
            TaskCount = ((TaskCountDC)response.ResponseData)?.MyTaskOwnedCount ?? 0;
            var mess = new UpdateFormUserTaskCountMessage(this)
            {
                TaskAvailableCount = ((TaskCountDC)response.ResponseData)?.MyTaskAvailableCount ?? 0,
                TaskOwnedCount = ((TaskCountDC)response.ResponseData)?.MyTaskOwnedCount ?? 0
            };
            // Published in addition to TaskCountMessage so listeners also receive the available
            // count, which TaskCount does not hold.
            Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(mess);
        }

        /// <summary>
        /// Save the form server to local persistence
        /// </summary>
        /// <param name="server"></param>
        public void SaveFormServer(FormServer server)
        {
            // Looks up the entity by URL and creates one keyed by that URL if none exists;
            // otherwise the existing entity is updated. Only FriendlyName changes on an existing
            // entity, and a null Name replaces any stored name with null.
            var entity = _repository.GetEntity(server.Url) ?? new FormServerEntity(server.Url);
            entity.FriendlyName = server.Name;
            _repository.SaveEntity(entity);
        }

        /// <summary>
        /// Get the friendly name of the form server
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetFormServerDisplayName(string url)
        {
            // Falls back in two steps: with no stored entity the given URL is returned, and with a
            // stored entity that has no friendly name, its stored URL is returned. For example, a
            // server saved with Name null displays its URL.
            var entity = _repository.GetEntity(url);
            if (entity == null)
            {
                return url;
            }
            return entity.FriendlyName ?? entity.FormServerUrl;
        }

        /// <summary>
        /// Servers of version 103 and up use the general push registration with the client type.
        /// Older servers use the legacy subscription, which ignores clientType.
        /// </summary>
        public void SubscribeNotification(string token, System.Action<Error> failedAction, ClientType clientType)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion103AndUp)
            {
                RegisterNotification(token, failedAction, clientType);
            }
            else
            {
                // Called with two arguments, this resolves to the private overload below, not to
                // this method, so there is no recursion.
                SubscribeNotification(token, failedAction);
            }
        }

        /// <summary>
        /// Registers with the general push service and handles only a failed response.
        /// </summary>
        private void RegisterNotification(string token, System.Action<Error> failedAction, ClientType clientType)
        {
            // Does nothing when no form server is logged in, and registers only with the first
            // one. Unlike the legacy path, this path never stores the token in NotificationToken;
            // it only clears it when the request fails.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0)
            {
                FormServerSettings settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings;
                // On iOS the token also serves as the device id, while other platforms send the
                // app's UniqueID. The token is always sent as DeviceName.
                var webService = new GetPushNotificationTokenGeneralWS
                {
                    RequestData = new PushServiceRegisterRequest()
                    {
                        Sid = settings.Sid,
                        ClientType = clientType,
                        DeviceId = BaseApp.Platform == PlatformType.iOS ? token : Mvx.IoCProvider.Resolve<IUserSettingsManager>().UniqueID,
                        DeviceName = token
                    },
                    ShouldShowAlert = false,
                };
                // Only failures are handled: the token is cleared and failedAction, if one was
                // given, receives the error. A successful response triggers nothing.
                webService.AddResponseCallback((response) =>
                {
                    if (response.HasError)
                    {
                        NotificationToken = null;
                        failedAction?.Invoke(response.Error);
                    }
                });
                webService.Send();
            }
        }

        /// <summary>
        /// Set only by the legacy subscription path and cleared when a request fails or on
        /// unsubscribe. UnsubscribeNotification relies on it to decide whether there is a
        /// subscription to undo.
        /// </summary>
        public string NotificationToken { get; set; }

        private void SubscribeNotification(string token, System.Action<Error> failedAction)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0)
            {
                // Stored before the request is sent, so it is already set while the call is
                // pending. It is cleared again if the server reports an error.
                NotificationToken = token;
                FormServerSettings settings = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings;
                // Sends the first logged-in server's URL and session id together with the device's
                // UniqueID.
                var webService = new SubscribeFormsNotificationWS
                {
                    RequestData = new SubscribeFormsNotificationRequest()
                    {
                        RegToken = token,
                        FormServer = settings.ServerUrl,
                        DeviceId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UniqueID,
                        Sid = settings.Sid
                    },
                    ShouldShowAlert = false
                };
                webService.AddResponseCallback((response) =>
                {
                    if (response.HasError)
                    {
                        NotificationToken = null;
                        failedAction?.Invoke(response.Error);
                    }
                });
                webService.Send();
            }
        }

        /// <summary>
        /// Acts only for servers below version 103, and only when the legacy path left a token that
        /// is not blank. On version 103 and up nothing is sent.
        /// </summary>
        public void UnsubscribeNotification()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion103AndUp && !string.IsNullOrWhiteSpace(NotificationToken))
            {
                // The token is cleared before sending and no response callback is attached, so a
                // failed unsubscribe is not reported. A second call sends nothing.
                NotificationToken = null;
                var webService = new UnsubscribeFormsNotificationWS
                {
                    RequestData = new UnsubscribeFormsNotificationRequest()
                    {
                        DeviceId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().UniqueID
                    },
                    ShouldShowAlert = false
                };
                webService.Send();
            }
        }

        public string GetTitleForNotification(NotificationContract dc)
        {
            // The topic comparison is exact and case-sensitive. Any other topic, including null,
            // is returned unchanged as the title.
            if (dc.Topic == "TaskClaimable")
            {
                return Resources.Strings.UI_TASK_CLAIMABLE_TITLE;
            }
            return dc.Topic;
        }

        public string GetContentForNotification(NotificationContract dc)
        {
            // For TaskClaimable, Message must be non-null and its string form must be JSON that
            // fits TaskClaimableNotificationMessage; the inner Message text is returned. Other
            // topics return the string form of Message as it is.
            if (dc.Topic == "TaskClaimable")
            {
                TaskClaimableNotificationMessage message = JsonConvert.DeserializeObject<TaskClaimableNotificationMessage>(dc.Message.ToString());
                return message.Message;
            }
            return dc.Message.ToString();
        }

        public bool IsUrgentForNotification(NotificationContract dc)
        {
            // Only TaskClaimable notifications can be urgent, and only when the payload's Priority
            // equals the numeric value of TaskPriority.Urgent. The payload is parsed again here,
            // separately from GetContentForNotification.
            if (dc.Topic == "TaskClaimable")
            {
                TaskClaimableNotificationMessage message = JsonConvert.DeserializeObject<TaskClaimableNotificationMessage>(dc.Message.ToString());
                return message.Priority == (int)TaskPriority.Urgent;
            }
            return false;
        }

        public void InitializeFormsCurrencies()
        {
            // Clearing first lets a later call rebuild the table from the embedded JSON instead of
            // merging into stale entries.
            FormsCurrencies.Clear();
            // A parse exception propagates to the caller. When called from the constructor, it
            // prevents the instance from being created.
            var currencyList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FormsCurrency>>(_currencyListJson);
            foreach (var currency in currencyList)
            {
                // If an id appears twice, the later entry replaces the earlier one instead of Add
                // throwing. In the embedded table each id from 0 to 184 occurs once, so all 185
                // entries are kept.
                if (!FormsCurrencies.ContainsKey(currency.Id))
                {
                    FormsCurrencies.Add(currency.Id, currency);
                }
                else
                {
                    FormsCurrencies[currency.Id] = currency;
                }
            }
        }
        #endregion
    }
}
