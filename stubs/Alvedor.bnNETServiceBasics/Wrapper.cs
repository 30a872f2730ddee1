// Stand-in for the wrappers of the maker's Alvedor.bnNETServiceBasics library: a component's
// assembly loaded at run time, and its classes reached by reflection.
using System;
using System.IO;
using System.Reflection;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using ALVEDOR.Logging;

namespace Alvedor.bnNETServiceBasics.Wrapper.BaseClasses
{
    public class AlvedorAssemblyWrapper : IDisposable
    {
        /// <summary>
        /// Loads the assembly from the folder of the wrapped assemblies.
        /// </summary>
        public AlvedorAssemblyWrapper(ILogger logger, IBasicServiceSettings basicServiceSettings, string dllFileName)
        {
            Logger = logger;
            Assembly = Assembly.LoadFrom(Path.Combine(basicServiceSettings.WrapperPath, dllFileName));
        }

        protected ILogger Logger { get; }
        public Assembly Assembly { get; }

        /// <summary>
        /// An assembly in the default load context stays loaded; nothing to release here.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

namespace Alvedor.bnNETServiceBasics.Wrapper
{
    /// <summary>
    /// One instance of a class of the wrapped assembly.
    /// </summary>
    public class AlvedorClassWrapper : IDisposable
    {
        public AlvedorClassWrapper(ILogger logger, IBasicServiceSettings basicServiceSettings,
            BaseClasses.AlvedorAssemblyWrapper assemblyWrapper, string fullTypeName)
        {
            WrappedType = assemblyWrapper.Assembly.GetType(fullTypeName, true);
            WrappedInstance = Activator.CreateInstance(WrappedType);
        }

        public Type WrappedType { get; }
        public object WrappedInstance { get; }

        /// <summary>
        /// An enum value is handed on as the component's enum of the same number.
        /// </summary>
        public void SetProperty(string name, object value)
        {
            PropertyInfo property = WrappedType.GetProperty(name);
            property.SetValue(WrappedInstance, property.PropertyType.IsEnum ? Enum.ToObject(property.PropertyType, value) : value);
        }

        public void Init() => WrappedType.GetMethod("Init").Invoke(WrappedInstance, null);

        public void Dispose() => (WrappedInstance as IDisposable)?.Dispose();
    }
}
