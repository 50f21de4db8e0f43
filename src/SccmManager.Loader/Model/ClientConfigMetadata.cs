/*
 * Sets how DevExpress editors such as a property grid show ClientConfig. The version string and
 * force-update date are read-only, while the file name, the Version object and both
 * change-tracking flags are hidden.
 */
using System;
using DevExpress.Mvvm.DataAnnotations;

namespace SccmManager.Loader.Model
{
    public class ClientConfigMetadata : IMetadataProvider<ClientConfig>
    {
        public void BuildMetadata(MetadataBuilder<ClientConfig> builder)
        {
            builder.Property(cp => cp.VersionString)
                .ReadOnly();

            builder
                .Property(cp => cp.FileName)
                .Hidden();

            builder.Property(cp => cp.Version)
                .Hidden();

            builder.Property(cp => cp.ForceUpdateDate)
                .ReadOnly();

            builder.Property(cp => cp.HasChanges).Hidden();

            builder.Property(cp => cp.IgnoreChanges).Hidden();
        }
    }
}
