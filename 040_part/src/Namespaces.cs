// Namespaces the site's files import and nothing of theirs uses.
namespace dtpx.utilities.AccessService { }
namespace dtpx.utilities.Delegators { }
namespace Norvedex.UAS.Client.Owin { }
namespace Norvedex.Model.Common { }
namespace Norvedex.Model.Business { }
namespace Norvedex.Services.Business { }
namespace Norvedex.Service { }
namespace Norvedex.Web.Controls { }
namespace Norvedex.Web.Core { }
namespace Norvedex.Web.Gen { }
namespace Norvedex.Core { }
namespace wmgCommon { }
namespace wmgSetting { }
namespace wmgCommonText { }
namespace UserAccount { }
