// Namespaces the service's files import and nothing of theirs uses.
namespace Norvedex.Macro.Wrapper { }
namespace NorvedexRepository { }
namespace MDR { }
namespace Jalririo.ApplicationServer.Services { }
