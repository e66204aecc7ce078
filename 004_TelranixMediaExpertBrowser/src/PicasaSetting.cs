/*
 * Defines the PicasaSetting entity of the "DatabaseModel" Entity Framework model: one persisted
 * settings row, keyed by Id and linked to a Source through SourceId and the
 * "FK_PicasaSetting_Source" relationship. Scalar properties store into private fields and surround
 * every write with ReportPropertyChanging and ReportPropertyChanged so that a tracking
 * ObjectContext records the change. Three flags, ScanPublic, ScanProtected and ScanPrivate, are
 * read through CanAccess, which maps an access-level name to one of them. Objects are built by
 * CreatePicasaSetting with explicit values or by GetDefault with preset ones.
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
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="PicasaSetting")]
    public class PicasaSetting : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PicasaSetting object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="isRefresh">Initial value of the IsRefresh property.</param>
        /// <param name="timer">Initial value of the Timer property.</param>
        /// <param name="scanContacts">Initial value of the ScanContacts property.</param>
        /// <param name="scanPublic">Initial value of the ScanPublic property.</param>
        /// <param name="scanProtected">Initial value of the ScanProtected property.</param>
        /// <param name="scanPrivate">Initial value of the ScanPrivate property.</param>
        /// <param name="sourceId">Initial value of the SourceId property.</param>
        public static PicasaSetting CreatePicasaSetting(global::System.Guid id, bool isRefresh, int timer, bool scanContacts, bool scanPublic, bool scanProtected, bool scanPrivate, global::System.Guid sourceId)
        {
            // Sets only the non-nullable scalars; Username, Password and Folders stay null and no
            // Source is attached. Each assignment runs its setter, so change notifications are
            // raised on an object that is not yet in any context.
            return new PicasaSetting()
            {
                Id = id,
                IsRefresh = isRefresh,
                Timer = timer,
                ScanContacts = scanContacts,
                ScanPublic = scanPublic,
                ScanProtected = scanProtected,
                ScanPrivate = scanPrivate,
                SourceId = sourceId
            };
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
                // Only a different Guid triggers the notifications and the write; reassigning the
                // current key does nothing, while every other setter here reports even an
                // unchanged value.
                if (_Id != value)
                {
                    // Changing must come before the field write and Changed after it, so a tracker
                    // can capture the old value and then the new one.
                    this.ReportPropertyChanging("Id");
                    // For a Guid, SetValidValue returns the value unchanged; nothing is validated
                    // for value types.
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
                // No equality check here: writing the current value still raises both
                // notifications and may mark IsRefresh as modified.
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
                // Any int is accepted, including zero or negative; no range check is applied at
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
        public bool ScanPublic
        {
            get
            {
                return _ScanPublic;
            }
            set
            {
                this.ReportPropertyChanging("ScanPublic");
                // ScanPublic is the flag that CanAccess returns for the level "public".
                _ScanPublic = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanPublic");
            }
        }
        private bool _ScanPublic;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public bool ScanProtected
        {
            get
            {
                return _ScanProtected;
            }
            set
            {
                this.ReportPropertyChanging("ScanProtected");
                // ScanProtected is the flag that CanAccess returns for the level "protected".
                _ScanProtected = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanProtected");
            }
        }
        private bool _ScanProtected;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public bool ScanPrivate
        {
            get
            {
                return _ScanPrivate;
            }
            set
            {
                this.ReportPropertyChanging("ScanPrivate");
                // ScanPrivate is the flag that CanAccess returns for the level "private".
                _ScanPrivate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanPrivate");
            }
        }
        private bool _ScanPrivate;
        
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
                // SourceId is the key of the owning Source as a plain Guid, separate from the
                // Source navigation property below.
                this.ReportPropertyChanging("SourceId");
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
        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                this.ReportPropertyChanging("Username");
                // The true argument marks Username as nullable, so null is stored rather than
                // rejected, matching IsNullable=true on the attribute.
                _Username = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Username");
            }
        }
        private string _Username;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                this.ReportPropertyChanging("Password");
                // Password is nullable like Username and is kept in the field exactly as passed
                // in.
                _Password = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Password");
            }
        }
        private string _Password;
        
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
                // Folders is nullable and kept as one string; no parsing happens in this class.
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
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DatabaseModel", "FK_PicasaSetting_Source", "Source")]
        public Source Source
        {
            get
            {
    // Reads the Value of the EntityReference that SourceReference also returns; both look it up by
    // "DatabaseModel.FK_PicasaSetting_Source" and the role "Source", which must match the model.
    return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PicasaSetting_Source", "Source").Value;

            }
            // Assigning an entity or null sets the Value of that same reference.
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PicasaSetting_Source", "Source").Value = value;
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
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Source>("DatabaseModel.FK_PicasaSetting_Source", "Source");
            }
            set
            {
                // A null assignment is skipped and the current reference stays; a non-null one
                // goes to InitializeRelatedReference, which attaches it as this entity's end of
                // the relationship.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Source>("DatabaseModel.FK_PicasaSetting_Source", "Source", value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Tells whether the given access level is enabled for scanning by returning the flag that
        /// matches it. A null accessLevel throws NullReferenceException at ToLower.
        /// </summary>
        public bool CanAccess(string accessLevel)
        {
            // Lowercasing makes the match case-insensitive: "Public" becomes "public" and returns
            // ScanPublic, and "PRIVATE" becomes "private" and returns ScanPrivate.
            switch (accessLevel.ToLower())
            {
                case "public": return ScanPublic;
                case "protected": return ScanProtected;
                case "private": return ScanPrivate;
                // Any other text, including an empty string or "contacts", returns false;
                // ScanContacts is never reached through this method.
                default: return false;
            }
        }

        /// <summary>
        /// Builds a new setting for the given source with preset values, for callers that have no
        /// stored setting for that source.
        /// </summary>
        public static PicasaSetting GetDefault(Guid sourceId)
        {
            // Starting values: a fresh random Id, IsRefresh on, all three access levels on so
            // CanAccess returns true for "public", "protected" and "private", contacts off, Timer
            // 5, the given SourceId; Username, Password and Folders stay null.
            PicasaSetting setting = new PicasaSetting()
            {
                Id = Guid.NewGuid(),
                IsRefresh = true,
                ScanContacts = false,
                ScanPrivate = true,
                ScanProtected = true,
                ScanPublic = true,
                SourceId = sourceId,
                Timer = 5
            };
            // The object is returned detached; it is saved only after a caller adds it to a
            // context.
            return setting;
        }
    }

    #endregion

}
