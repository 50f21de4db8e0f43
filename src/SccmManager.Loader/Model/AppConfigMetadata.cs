/*
 * Hides AppConfig's file name and change-tracking flags from DevExpress metadata-driven editors,
 * so generated layouts show only the configuration values.
 */
using DevExpress.Mvvm.DataAnnotations;
using SccmManager.Loader.Model.Setup;

namespace SccmManager.Loader.Model
{
    public class AppConfigMetadata : IMetadataProvider<AppConfig>
    {
        public void BuildMetadata(MetadataBuilder<AppConfig> builder)
        {
            builder.Property(item => item.FileName).Hidden();
            builder.Property(item => item.HasChanges).Hidden();
            builder.Property(item => item.IgnoreChanges).Hidden();
        }
    }
}
