using System.Collections.Generic;
using System.Threading.Tasks;

namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// A native check module loaded by the manager.
    /// </summary>
    public interface IExternalCheckModule
    {
    }

    public interface IExternalCheckModuleManager : IMyAsyncHelper
    {
        /// <summary>
        /// Loads the modules; false when the manager can't be used.
        /// </summary>
        bool Init();
        List<IExternalCheckModule> GetLoadedCheckModules();
        Task ExecuteCheck(IExternalCheckModule Module);
        string GetIdentifierOfModule(IExternalCheckModule Module);
        string GetResultTextOfModule(IExternalCheckModule Module);
    }
}
