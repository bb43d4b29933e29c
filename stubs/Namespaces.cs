// Stand-in for namespaces of the host application that the Line Item info viewer only imports, and
// for the types it only names in using aliases. Each namespace holds one small type so that it exists
// in this assembly. Not the product's code.

namespace Welririx.AcctMgnt { internal class NamespaceMarker { } }
namespace Welririx.AcctMgnt.DepositComponents { internal class NamespaceMarker { } }
namespace Welririx.AcctMgnt.LineItemComponents { internal class NamespaceMarker { } }
namespace Welririx.AcctMgnt.ServiceComponents { internal class NamespaceMarker { } }
namespace Welririx.Billing.App.Capp { internal class NamespaceMarker { } }
namespace Welririx.Billing.BusObj.Source { internal class NamespaceMarker { } }
namespace Welririx.CC.EventJournalExtracts { internal class NamespaceMarker { } }
namespace Welririx.CI { internal class NamespaceMarker { } }
namespace Welririx.CM { internal class NamespaceMarker { } }
namespace Welririx.Common.Resources.ControlData.Sort { internal class NamespaceMarker { } }
namespace Welririx.Configuration { internal class NamespaceMarker { } }
namespace Welririx.Configuration.Definition { internal class NamespaceMarker { } }
namespace Welririx.Configuration.Parameter { internal class NamespaceMarker { } }
namespace Welririx.Contact { internal class NamespaceMarker { } }
namespace Welririx.Core.Collections { internal class NamespaceMarker { } }
namespace Welririx.Core.Configuration { internal class NamespaceMarker { } }
namespace Welririx.Core.ConfigurationNew.Derived.CRM { internal class NamespaceMarker { } }
namespace Welririx.Core.ConfigurationNew.Derived.Collections { internal class NamespaceMarker { } }
namespace Welririx.Core.ConfigurationNew.Derived.Person { internal class NamespaceMarker { } }
namespace Welririx.Core.ConfigurationNew.Derived.UseCase { internal class NamespaceMarker { } }
namespace Welririx.Core.Credentials { internal class NamespaceMarker { } }
namespace Welririx.Core.Expression { internal class NamespaceMarker { } }
namespace Welririx.Core.Localization { internal class NamespaceMarker { } }
namespace Welririx.Core.Log { internal class NamespaceMarker { } }
namespace Welririx.Core.NameValue { internal class NamespaceMarker { } }
namespace Welririx.Core.RateTable { internal class NamespaceMarker { } }
namespace Welririx.Core.Reports { internal class NamespaceMarker { } }
namespace Welririx.Core.Security { internal class NamespaceMarker { } }
namespace Welririx.Core.User { internal class NamespaceMarker { } }
namespace Welririx.Core.Util { internal class NamespaceMarker { } }
namespace Welririx.Core.WorkFlow { internal class NamespaceMarker { } }
namespace Welririx.Ext { internal class NamespaceMarker { } }
namespace Welririx.FOC { internal class NamespaceMarker { } }
namespace Welririx.FeeItemLookup { internal class NamespaceMarker { } }
namespace Welririx.FinancialTransactionRule { internal class NamespaceMarker { } }
namespace Welririx.Foundation { internal class NamespaceMarker { } }
namespace Welririx.FoundationWeb { internal class NamespaceMarker { } }
namespace Welririx.Framework { internal class NamespaceMarker { } }
namespace Welririx.Framework.Feature.FeatureSetup { internal class NamespaceMarker { } }
namespace Welririx.Framework.Feature.Operational { internal class NamespaceMarker { } }
namespace Welririx.Framework.Feature.User.UserCfg { internal class NamespaceMarker { } }
namespace Welririx.Framework.Feature.Workflow { internal class NamespaceMarker { } }
namespace Welririx.GI { internal class NamespaceMarker { } }
namespace Welririx.GISWeb { internal class NamespaceMarker { } }
namespace Welririx.HipLink { internal class NamespaceMarker { } }
namespace Welririx.Key { internal class NamespaceMarker { } }
namespace Welririx.License { internal class NamespaceMarker { } }
namespace Welririx.Notification { internal class NamespaceMarker { } }
namespace Welririx.Persistence { internal class NamespaceMarker { } }
namespace Welririx.RateTable { internal class NamespaceMarker { } }
namespace Welririx.RateTable.Services { internal class NamespaceMarker { } }
namespace Welririx.Resources.PersonComponents { internal class NamespaceMarker { } }
namespace Welririx.Resources.TaxTable { internal class NamespaceMarker { } }
namespace Welririx.Rules.RuleAudit { internal class NamespaceMarker { } }
namespace Welririx.Security.Authorization { internal class NamespaceMarker { } }
namespace Welririx.Security.Session { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Binders { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Color { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.CommonApplet { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Controls.LocatorControls { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.FormUtility { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.ListSearch { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.ListSource { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Localization { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Security { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.Utility { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet.Browse { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet.Create { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet.Modify { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet.Search { internal class NamespaceMarker { } }
namespace Welririx.UI.Web.WebPartApplet.Show { internal class NamespaceMarker { } }
namespace Welririx.User { internal class NamespaceMarker { } }
namespace Welririx.Utility { internal class NamespaceMarker { } }
namespace Welririx.Resources { internal class NamespaceMarker { } }

namespace Welririx.CC.LocationComponents { public interface IAsset { } public interface IAssetCollection { } public abstract class AssetBase { } }
namespace Welririx.Common.Resources.ControlData { public class Field { } public class Collection { } }
namespace Welririx.Core.Filter { public class Expression { } public class Operator { } }
