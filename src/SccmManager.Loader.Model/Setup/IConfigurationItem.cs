/*
 * Configuration item contract: IHasChanges plus a settable file name.
 */
using smcTeam.Helpers;

namespace SccmManager.Loader.Model.Setup
{
    public interface IConfigurationItem : IHasChanges
    {
        string FileName { get; set; }
    }
}
