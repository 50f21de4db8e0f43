/*
 * Hides the update file, file name and change-tracking flags of ClientSetupConfiguration from
 * DevExpress metadata-driven editors.
 */
using System.Linq.Expressions;
using DevExpress.Mvvm.DataAnnotations;
using SccmManager.Loader.Model.Setup;

namespace SccmManager.Loader.Model
{
    public class ClientSetupConfigurationMetadata : IMetadataProvider<ClientSetupConfiguration>
    { 
        public void BuildMetadata(MetadataBuilder<ClientSetupConfiguration> builder)
        {
            // Unlike AppConfigMetadata, this also hides ClientUpdateFile; the other three hidden
            // properties are the same.
            builder.Property(item => item.ClientUpdateFile).Hidden();
            builder.Property(item => item.FileName).Hidden();
            builder.Property(item => item.HasChanges).Hidden();
            builder.Property(item => item.IgnoreChanges).Hidden();
        }
    }
}
