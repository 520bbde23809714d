using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Norvedex.Macro {

	/// <summary>
	/// Holds one public method of a macro type with its parameters sorted by position, so an
	/// argument index maps directly to a parameter.
	/// </summary>
	public class MethodInfos {

		public readonly MethodInfo Method;
		private ParameterInfo[] parametersByPosition;

		/// <summary>
		///  Метод обертки для invoke реализаций макросов
		/// </summary>
		internal object InvokeMethod(object instance, object[] args) {
			return Method.Invoke(instance, args);
		}

		public bool IsParameterByRef(int pos) {
			return parametersByPosition[pos].ParameterType.IsByRef;
		}

		/// <summary>
		/// Конструктор с получением информации о методе
		/// </summary>
		public MethodInfos(MethodInfo method) {
			this.Method = method;
			// Sorting by Position makes element i describe argument i, which is how the args
			// arrays passed later are indexed.
			parametersByPosition = method.GetParameters().OrderBy((p) => p.Position).ToArray();
		}

		/// <summary>
		///  Запись базовых типов API Norvedex в параметры, объявленные как типы API.
		/// </summary>
		internal void WrapNorvedexObjectParameters(object[] args) {
			// Replaces in place each argument whose declared type is in the Norvedex.Macro.API
			// namespace with that type's wrapper of the raw value (NorvedexWrapperObject.Cast). The
			// args array must be at least as long as the parameter list.
			foreach (var p in parametersByPosition) {
				// Проверяем, находится ли тип параметра в Norvedex.Macro.API
				if (p.ParameterType.FullName.StartsWith("Norvedex.Macro.API."))
					try {
						// A type that is no wrapper gets the raw argument as it is.
						args[p.Position] = Norvedex.Macro.API.NorvedexWrapperObject.Cast<object>(p.ParameterType, args[p.Position]);
					} catch {
						;
					}
			}
		}
	}

	/// <summary>
	/// Класс для загрузки и управления объектом макроса
	/// </summary>
	internal class MacroLoader {

		private object instance;
		private Dictionary<int, MethodInfos> methodIDInfoDictionary;
		private Dictionary<string, int> methodNameIDDictionary;
		/// <summary>
		/// The seed starts at 1 and is incremented before use, so the first ID is 2 and the -1
		/// returned by FindIDOfName never matches a real ID.
		/// </summary>
		private int dispSeed = 1;

		private Logger log = new Logger();

		private string assemblyName;

		private string signKey;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="assemblyName">AssemblyName</param>
		public MacroLoader(string assemblyName, string signKey) {
			this.signKey = signKey;
			this.assemblyName = assemblyName;
			methodIDInfoDictionary = new Dictionary<int, MethodInfos>();
			methodNameIDDictionary = new Dictionary<string, int>();
		}

		/// <summary>
		/// Освобождение объекта макроса
		/// </summary>
		public void Dispose() {
			// The dictionaries are cleared before the instance is disposed, so any lookup after
			// Dispose throws NullReferenceException.
			methodIDInfoDictionary = null;
			methodNameIDDictionary = null;

			if (instance is IDisposable) {
				try {
					((IDisposable)instance).Dispose();
				} catch { }
			}
			instance = null;
		}

		/// <summary>
		/// Инициализация объекта макроса
		/// </summary>
		/// <param name="className">Имя объекта(класса)</param>
		public void InitializeMacroInstance(string className) {
			Assembly assembly = AssemblyLoader.GetInstance().TryLoadAssembly(assemblyName, signKey);
			if (assembly == null)
				throw new TypeLoadException("Unable to load c# macro from assembly " + assemblyName);

			Type type = assembly.GetType(className, false);
			if (type == null) {
				log.WriteLine(String.Format("ERROR: Unable to load macro {0} from assembly {1}", className, assemblyName));
				throw new TypeLoadException(String.Format("Unable to load c# macro type {0} from assembly {1}", className, assemblyName));
			}

			// The object is created before IDs are assigned, so if its constructor throws, no IDs
			// are registered.
			instance = assembly.CreateInstance(className);
			CreateMethodIDs(type);
		}

		/// <summary>
		///  Выполнение метода загруженного инстанса
		/// </summary>
		internal object InvokeMethod(MethodInfos mi, object[] args) {
			return mi.InvokeMethod(instance, args);
		}

		/// <summary>
		/// Метод получения методов, соответствующих ID
		/// </summary>
		/// <param name="dispId">ID метода</param>
		/// <returns> Объект Method  или NULL</returns>
		public MethodInfos GetMethodInfos(int dispId, bool puttingValue) {
			MethodInfos mi = FindMethod(dispId);

			// Если запрашиваем put, но найден не set, то запрашиваем set.
			if (mi != null && puttingValue && !mi.Method.Name.StartsWith("set_")) {
				// A put request that finds a getter looks up its setter by replacing the first
				// four characters. For example, "get_Name" becomes "set_Name".
				var setName = "set_" + mi.Method.Name.Substring(4);
				dispId = FindIDOfName(setName);
				mi = (dispId >= 0) ? FindMethod(dispId) : null;
			}

			if (mi != null)
				return mi;

			log.WriteLine(String.Format("ERROR: Method {0} from assembly {1}", mi == null ? "<unknown>" : mi.Method.Name, assemblyName));
			throw new InvalidOperationException("Not supported method!");
		}

		/// <summary>
		/// Поиск ID процедуры по имени
		/// </summary>
		/// <param name="name">Имя процедуры</param>
		/// <returns>ID или -1, если не найден</returns>
		public int FindIDOfName(string name) {
			int id;
			if (methodNameIDDictionary.TryGetValue(name, out id))
				return id;

			return -1;
		}

		/// <summary>
		/// Поиск функции по её ID
		/// </summary>
		private MethodInfos FindMethod(int dispId) {
			MethodInfos mi;
			if (methodIDInfoDictionary.TryGetValue(dispId, out mi))
				return mi;

			return null;
		}

		/// <summary>
		/// Метод заполнения словарей методов и ID 
		/// этого метода по имени, разобранному из файла сборки
		/// </summary>
		/// <param name="interfaceType">Тип</param>
		private void CreateMethodIDs(Type interfaceType) {
			MethodInfo[] methods = interfaceType.GetMethods(BindingFlags.Instance | BindingFlags.Public);
			foreach (var m in methods) {
				// All IDs come from one counter per loader, so each public method gets its own
				// number in the order GetMethods returns them. Two public methods with the same
				// name, such as overloads, make Add throw ArgumentException.
				int id = Interlocked.Increment(ref dispSeed);
				methodNameIDDictionary.Add(m.Name, id);
				methodIDInfoDictionary.Add(id, new MethodInfos(m));
			}
		}
	}
}
