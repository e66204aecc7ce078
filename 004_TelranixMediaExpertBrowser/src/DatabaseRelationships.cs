// The relationships of the DatabaseModel entities, as Entity Framework reads them from the CLR types.
using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;
using Telranix.MediaExpert.Browser;

[assembly: EdmRelationship("DatabaseModel", "FK_ExcludedPath_SourceId", "Source", RelationshipMultiplicity.One, typeof(Source), "ExcludedFolder", RelationshipMultiplicity.Many, typeof(ExcludedFolder), true)]
[assembly: EdmRelationship("DatabaseModel", "FK_PriorityFolder_SourceID", "Source", RelationshipMultiplicity.One, typeof(Source), "PriorityFolder", RelationshipMultiplicity.Many, typeof(PriorityFolder), true)]
[assembly: EdmRelationship("DatabaseModel", "Source_FacebookSetting", "Source", RelationshipMultiplicity.One, typeof(Source), "FacebookSetting", RelationshipMultiplicity.Many, typeof(FacebookSetting), true)]
[assembly: EdmRelationship("DatabaseModel", "FK_FlickSetting_Source", "Source", RelationshipMultiplicity.One, typeof(Source), "FlickrSetting", RelationshipMultiplicity.Many, typeof(FlickrSetting), true)]
[assembly: EdmRelationship("DatabaseModel", "FK_PicasaSetting_Source", "Source", RelationshipMultiplicity.One, typeof(Source), "PicasaSetting", RelationshipMultiplicity.Many, typeof(PicasaSetting), true)]
