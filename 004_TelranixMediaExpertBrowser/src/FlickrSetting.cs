/*
 * Defines the FlickrSetting entity of the "DatabaseModel" Entity Framework model: one persisted
 * settings row, keyed by Id and linked to a Source through SourceId and the
 * "FK_FlickSetting_Source" relationship. Each scalar property keeps its value in a private field
 * and wraps every write in ReportPropertyChanging/ReportPropertyChanged, so an ObjectContext
 * tracking the object sees the change. Source and SourceReference both go through the
 * RelationshipManager under the same relationship and role names, so they read and write one
 * shared relationship end. Instances come from CreateFlickrSetting with explicit values or from
 * GetDefault with preset ones.
 */
using System;

namespace Telranix.MediaExpert.Browser
{
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="FlickrSetting")]
    public class FlickrSetting : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new FlickrSetting object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="isRefresh">Initial value of the IsRefresh property.</param>
        /// <param name="timer">Initial value of the Timer property.</param>
        /// <param name="scanContacts">Initial value of the ScanContacts property.</param>
        /// <param name="scanFavorites">Initial value of the ScanFavorites property.</param>
        /// <param name="sourceId">Initial value of the SourceId property.</param>
        public static FlickrSetting CreateFlickrSetting(global::System.Guid id, bool isRefresh, int timer, bool scanContacts, bool scanFavorites, global::System.Guid sourceId)
        {
          // Only the non-nullable scalars are set here; Token and Folders stay null and no Source
          // is attached. Each assignment goes through its property setter, so change notifications
          // fire even though the new object belongs to no context yet.
          return new FlickrSetting() {Id = id, IsRefresh = isRefresh, Timer = timer, ScanContacts = scanContacts, ScanFavorites = scanFavorites, SourceId = sourceId};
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
                // The equality check means assigning the key it already holds raises no change
                // notifications; every other setter in this class reports a change even when the
                // value is the same.
                if (_Id != value)
                {
                    // Changing is reported before the field is written and Changed after it, so a
                    // tracker can read the old value first and then the new one; swapping this
                    // order would hand it the new value as the original.
                    this.ReportPropertyChanging("Id");
                    // For a Guid, SetValidValue hands the value back unchanged; the call exists
                    // for the same pattern that strings and nullable types use.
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
        public bool IsRefresh
        {
            get
            {
                return _IsRefresh;
            }
            set
            {
                // No equality check here, so writing true over true still reports a change for
                // IsRefresh.
                this.ReportPropertyChanging("IsRefresh");
                _IsRefresh = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsRefresh");
            }
        }
        private bool _IsRefresh;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public int Timer
        {
            get
            {
                return _Timer;
            }
            set
            {
                this.ReportPropertyChanging("Timer");
                // Any int is stored, including zero or a negative value; no range is enforced at
                // this level.
                _Timer = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Timer");
            }
        }
        private int _Timer;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public bool ScanContacts
        {
            get
            {
                return _ScanContacts;
            }
            set
            {
                this.ReportPropertyChanging("ScanContacts");
                _ScanContacts = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanContacts");
            }
        }
        private bool _ScanContacts;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public bool ScanFavorites
        {
            get
            {
                return _ScanFavorites;
            }
            set
            {
                this.ReportPropertyChanging("ScanFavorites");
                _ScanFavorites = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanFavorites");
            }
        }
        private bool _ScanFavorites;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Guid SourceId
        {
            get
            {
                return _SourceId;
            }
            set
            {
                this.ReportPropertyChanging("SourceId");
                // SourceId holds the key of the owning Source as a plain Guid; it is a separate
                // property from the Source navigation property below.
                _SourceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SourceId");
            }
        }
        private global::System.Guid _SourceId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Token
        {
            get
            {
                return _Token;
            }
            set
            {
                this.ReportPropertyChanging("Token");
                // Passing true marks Token as nullable, so a null value is stored instead of
                // rejected, in line with IsNullable=true on the attribute.
                _Token = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Token");
            }
        }
        private string _Token;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Folders
        {
            get
            {
                return _Folders;
            }
            set
            {
                this.ReportPropertyChanging("Folders");
                // Folders is nullable like Token and is kept as one string; no parsing or
                // splitting happens in this class.
                _Folders = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Folders");
            }
        }
        private string _Folders;
        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_FlickSetting_Source", "Source")]
        public Source Source
        {
            get
            {
    // Returns the Value of the EntityReference that SourceReference also exposes; both are looked
    // up by the relationship name "DatabaseModel.FK_FlickSetting_Source" and the role "Source",
    // and these must match the model for the lookup to succeed.
    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_FlickSetting_Source", "Source").Value;

            }
            // Assigning an entity or null here sets the Value of that same reference.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_FlickSetting_Source", "Source").Value = value;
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
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_FlickSetting_Source", "Source");
            }
            set
            {
                // A null assignment is ignored and leaves the current reference as it is; a
                // non-null reference goes to InitializeRelatedReference, which attaches it as this
                // entity's end of the relationship.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Source>("DatabaseModel.FK_FlickSetting_Source", "Source", value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a new setting for the given source with preset values, for callers that have no
        /// stored setting for that source.
        /// </summary>
        public static FlickrSetting GetDefault(Guid sourceId)
        {
            // Starting values: a fresh random Id, IsRefresh on, contacts and favorites scanning
            // off, Timer 5, the given SourceId; Token and Folders stay null and Source is not set.
            FlickrSetting setting = new FlickrSetting()
            {
                Id = Guid.NewGuid(),
                IsRefresh = true,
                ScanContacts = false,
                ScanFavorites = false,
                SourceId = sourceId,
                Timer = 5
            };
            // The object is returned detached; nothing is saved until a caller adds it to a
            // context.
            return setting;
        }
    }

    #endregion

}
