// Stand-in for an Entity Framework 6 provider for SQLite: the store types that the models use and their EDM counterparts.
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace System.Data.SQLite.EF6
{
    internal sealed class SQLiteProviderManifest : DbXmlEnabledProviderManifest
    {
        internal const string Token = "SQLite";

        private const string Xml = @"<ProviderManifest Namespace=""SQLite"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""integer"" PrimitiveTypeKind=""Int64"" />
    <Type Name=""int"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""smallint"" PrimitiveTypeKind=""Int16"" />
    <Type Name=""tinyint"" PrimitiveTypeKind=""Byte"" />
    <Type Name=""bit"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""real"" PrimitiveTypeKind=""Double"" />
    <Type Name=""datetime"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions>
        <Precision DefaultValue=""7"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""decimal"" PrimitiveTypeKind=""Decimal"">
      <FacetDescriptions>
        <Precision Minimum=""1"" Maximum=""38"" DefaultValue=""18"" Constant=""false"" />
        <Scale Minimum=""0"" Maximum=""38"" DefaultValue=""0"" Constant=""false"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""nvarchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""2147483647"" DefaultValue=""2147483647"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""blob"" PrimitiveTypeKind=""Binary"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""2147483647"" DefaultValue=""2147483647"" Constant=""false"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
  </Types>
</ProviderManifest>";

        public SQLiteProviderManifest() : base(XmlReader.Create(new StringReader(Xml)))
        {
        }

        /// <summary>
        /// Throws for every information type, whereas the System.Data.SQLite provider returns its
        /// store schema definition and mapping, so reading the database schema through this
        /// manifest fails.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException(informationType);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            return WithFacets(storeType, edmType);
        }

        /// <summary>
        /// Returns the first listed store type with the same primitive kind, so Int64 becomes
        /// integer and String becomes nvarchar. Kinds missing from the list, such as Guid, throw
        /// here, while the System.Data.SQLite manifest maps Guid and many more type names.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            foreach (var storeType in GetStoreTypes())
            {
                if (storeType.PrimitiveTypeKind == kind) return WithFacets(edmType, storeType);
            }
            throw new NotSupportedException("SQLite has no store type for " + kind);
        }

        private static TypeUsage WithFacets(TypeUsage source, PrimitiveType target)
        {
            switch (target.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    var length = FacetValue(source, "MaxLength");
                    return length == null
                        ? TypeUsage.CreateStringTypeUsage(target, true, false)
                        : TypeUsage.CreateStringTypeUsage(target, true, false, (int)length);
                case PrimitiveTypeKind.Binary:
                    var size = FacetValue(source, "MaxLength");
                    return size == null
                        ? TypeUsage.CreateBinaryTypeUsage(target, false)
                        : TypeUsage.CreateBinaryTypeUsage(target, false, (int)size);
                case PrimitiveTypeKind.Decimal:
                    return TypeUsage.CreateDecimalTypeUsage(target, (byte)(FacetValue(source, "Precision") ?? (byte)18), (byte)(FacetValue(source, "Scale") ?? (byte)0));
                default:
                    return TypeUsage.CreateDefaultTypeUsage(target);
            }
        }

        private static object FacetValue(TypeUsage type, string name)
        {
            return type.Facets.TryGetValue(name, false, out var facet) && !facet.IsUnbounded ? facet.Value : null;
        }
    }
}
