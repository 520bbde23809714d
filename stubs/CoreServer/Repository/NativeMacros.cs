// Stand-in for the core product's repository macro "Get MetaClasses for Questionnaire"
// (~81mEoiJgVX84), which the questionnaire services call by its id through the current environment:
// GetNorvedexObjects(root, code) answers a web service result (ErrorType, Content) listing the
// metaclasses (code "mc"), the objects of a metaclass given by its key, or the candidates of a
// metaclass ("candidate,<metaclass>"), each as its idAbs and name.
using System.Linq;
using Newtonsoft.Json;

namespace CoreServer.RepositoryObjects
{
    public class QuestionnaireObjectsMacro : Automation
    {
        public const string Id = "~81mEoiJgVX84[Get MetaClasses for Questionnaire]";

        public string GetNorvedexObjects(object root, string code)
        {
            var native = (NativeRoot)root;
            var metamodel = native.Store.Metamodel;
            if (code == "mc")
                return Result(metamodel.Classes.Select(c => new { idAbs = Ids.Key(c.Id), name = c.Name }));
            var metaclass = metamodel.Classes.FirstOrDefault(c => Ids.Same(c.Id, code.StartsWith("candidate,") ? code.Substring(10) : code));
            if (metaclass == null)
                return JsonConvert.SerializeObject(new { ErrorType = "BadRequest", Content = "Unknown query " + code });
            return Result(native.Objects.Where(o => Ids.Same(o.Class, metaclass.Id)).Select(o => new NativeObject(native, o))
                .Select(o => new { idAbs = Ids.Key(o.Data.Id), name = o.NorvedexField() }));
        }

        static string Result(object content) =>
            JsonConvert.SerializeObject(new { ErrorType = "None", Content = JsonConvert.SerializeObject(content) });
    }
}
