/*
 * Defines the PriorityFolder entity of the "DatabaseModel" Entity Framework model: a persisted row
 * that stores a folder path and an int Index for a Source, keyed by its own Id. Scalars are kept
 * in private fields, and each write is wrapped in ReportPropertyChanging and ReportPropertyChanged
 * so a tracking ObjectContext sees it. The owning Source is held twice, as the Guid property
 * sourceId and as the navigation property Source, reached through the "FK_PriorityFolder_SourceID"
 * relationship. Unlike the other string fields in this model, Path is required and rejects null.
 */
namespace Telranix.MediaExpert.Browser
{
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="PriorityFolder")]
    public class PriorityFolder : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PriorityFolder object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="path">Initial value of the Path property.</param>
        /// <param name="index">Initial value of the Index property.</param>
        /// <param name="sourceId">Initial value of the sourceId property.</param>
        public static PriorityFolder CreatePriorityFolder(global::System.Guid id, string path, int index, global::System.Guid sourceId)
        {
          // All four scalars are required, so the factory takes one argument for each, and every
          // assignment goes through its setter and raises change notifications. Source is left
          // unset.
          return new PriorityFolder() {Id = id, Path = path, Index = index, sourceId = sourceId};
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Reassigning the key the object already holds raises no notifications; the other
                // setters in this class report even an unchanged value.
                if (_Id != value)
                {
                    // Changing comes before the field write and Changed after it, so a tracker can
                    // record the old value before the new one is stored.
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                this.ReportPropertyChanging("Path");
                // The false argument marks Path as non-nullable, so SetValidValue rejects a null
                // Path here instead of storing it; an empty string is still accepted.
                _Path = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Path");
            }
        }
        private string _Path;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                this.ReportPropertyChanging("Index");
                // Any int is stored, negative included; this class neither checks Index for
                // uniqueness nor renumbers other folders.
                _Index = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Index");
            }
        }
        private int _Index;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Guid sourceId
        {
            get
            {
                return _sourceId;
            }
            set
            {
                this.ReportPropertyChanging("sourceId");
                // The property name passed to the notifications is "sourceId" with a lowercase s,
                // matching the property and the model; a different spelling would not match the
                // model's property name.
                _sourceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("sourceId");
            }
        }
        private global::System.Guid _sourceId;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PriorityFolder_SourceID", "Source")]
        public Source Source
        {
            get
            {
    // Reads the Value of the EntityReference that SourceReference returns, looked up by
    // "DatabaseModel.FK_PriorityFolder_SourceID" and role "Source".
    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PriorityFolder_SourceID", "Source").Value;

            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PriorityFolder_SourceID", "Source").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Data.Objects.DataClasses.EntityReference<Source> SourceReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PriorityFolder_SourceID", "Source");
            }
            set
            {
                // A null assignment is ignored and the current reference stays; a non-null one is
                // attached through InitializeRelatedReference as this entity's end of the
                // relationship.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Source>("DatabaseModel.FK_PriorityFolder_SourceID", "Source", value);
                }
            }
        }

        #endregion

    }

    #endregion

}
