/*
 * Defines the Source entity of an Entity Framework model: a media location keyed by a Guid, with
 * mapped scalar settings and related folder and settings collections. Each mapped setter reports
 * the change to the framework's change tracker, and each collection is reached through the
 * relationship manager. Alongside the mapped data it carries UI-only state that is not in the
 * model: a media source reference, thumbnail brushes and an observable view of the priority
 * folders. Setting ShowThumbnailInMediaList copies or clears the list thumbnail, so Thumbnail
 * should be assigned before that flag is set. GenerateThumbnail renders the entity, or a given
 * wrapper, through an application resource template into a cached brush.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Data.Objects.DataClasses;
using System.Windows.Controls;
using System.Security.Permissions;
using System.Xml.Serialization;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using System.Data.Objects;
using SystemIO = System.IO;

namespace Telranix.MediaExpert.Browser
{
	/// <summary>
	/// Serializable and DataContract with IsReference keep object identity when an entity graph is
	/// serialized, so a Source reached twice is written once and then referenced.
	/// </summary>
	[Serializable]
	[EdmEntityType(NamespaceName="DatabaseModel", Name="Source")]
	[DataContract(IsReference=true)]
	public class Source : EntityObject
	{
		#region " Factory "

		/// <summary>
		/// Builds a Source with every non-nullable column set and leaves VolumeLabel null. A null
		/// Uri or Name makes its setter throw, because those columns are marked not nullable.
		/// </summary>
		public static Source CreateSource( Guid id, Int32 driveType, String uri, String name, Boolean isActive, Boolean isFullScan, Boolean isNew, Boolean isDisplayMediaActive, Boolean showThumbnailInMediaList )
		{
			return new Source{ Id = id, DriveType = driveType, Uri = uri, Name = name, IsActive = isActive, IsFullScan = isFullScan, IsNew = isNew, IsDisplayMediaActive = isDisplayMediaActive, ShowThumbnailInMediaList = showThumbnailInMediaList};
		}
		#endregion

		#region " Property Accessors "

		/// <summary>
		/// Entity key. Unlike the other scalar setters, this one skips reporting when the value is
		/// unchanged, so assigning the same Guid again does not mark the entity modified.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=true,IsNullable=false)]
		public Guid Id
		{
		  get
		  {
			return _Id;
		  }
		  set
		  {
			if (_Id != value)
			{
                ReportPropertyChanging("Id");
				_Id = StructuralObject.SetValidValue(value);
			    ReportPropertyChanged("Id");
			}
		  }
		}
		private Guid _Id;

		/// <summary>
		/// Stores only the raw number; IsOnline is derived from it.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Int32 DriveType
		{
		  get
		  {
			return _DriveType;
		  }
		  set
		  {
			ReportPropertyChanging("DriveType");
			_DriveType = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("DriveType");
		  }
		}
		private Int32 _DriveType;

		/// <summary>
		/// SetValidValue with false rejects null, so a null Uri throws and the field keeps its
		/// previous value.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public String Uri
		{
		  get
		  {
			return _Uri;
		  }
		  set
		  {
			ReportPropertyChanging("Uri");
			_Uri = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Uri");
		  }
		}
		private String _Uri;

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public String Name
		{
		  get
		  {
			return _Name;
		  }
		  set
		  {
			ReportPropertyChanging("Name");
			_Name = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Name");
		  }
		}
		private String _Name;

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Boolean IsActive
		{
		  get
		  {
			return _IsActive;
		  }
		  set
		  {
			ReportPropertyChanging("IsActive");
			_IsActive = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsActive");
		  }
		}
		private Boolean _IsActive;

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Boolean IsFullScan
		{
		  get
		  {
			return _IsFullScan;
		  }
		  set
		  {
			ReportPropertyChanging("IsFullScan");
			_IsFullScan = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsFullScan");
		  }
		}
		private Boolean _IsFullScan;

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Boolean IsNew
		{
		  get
		  {
			return _IsNew;
		  }
		  set
		  {
			ReportPropertyChanging("IsNew");
			_IsNew = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsNew");
		  }
		}
		private Boolean _IsNew;

		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Boolean IsDisplayMediaActive
		{
		  get
		  {
			return _IsDisplayMediaActive;
		  }
		  set
		  {
			ReportPropertyChanging("IsDisplayMediaActive");
			_IsDisplayMediaActive = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsDisplayMediaActive");
		  }
		}
		private Boolean _IsDisplayMediaActive;

		/// <summary>
		/// The only nullable string column; passing true lets null through.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=true)]
		public String VolumeLabel
		{
		  get
		  {
			return _VolumeLabel;
		  }
		  set
		  {
			ReportPropertyChanging("VolumeLabel");
			_VolumeLabel = StructuralObject.SetValidValue(value, true);
			ReportPropertyChanged("VolumeLabel");
		  }
		}
		private String _VolumeLabel;

		/// <summary>
		/// Besides change tracking, every assignment refreshes ThumbnailInMediaList, even when the
		/// value is unchanged.
		/// </summary>
		[DataMember]
		[EdmScalarProperty(EntityKeyProperty=false,IsNullable=false)]
		public Boolean ShowThumbnailInMediaList
		{
		  get
		  {
			return _ShowThumbnailInMediaList;
		  }
		  set
		  {
			ReportPropertyChanging("ShowThumbnailInMediaList");
			_ShowThumbnailInMediaList = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("ShowThumbnailInMediaList");
			// Runs after the field is stored, so the list thumbnail follows the new flag.
			OnShowThumbnailInMediaListChanged();
		  }
		}
		private Boolean _ShowThumbnailInMediaList;

		/// <summary>
		/// The getter returns the collection held by the relationship manager for this association.
		/// The setter attaches a supplied collection, as when the serializer rebuilds the object,
		/// and ignores null. The other navigation properties below follow the same pattern with
		/// their own association names.
		/// </summary>
		[DataMember]
		[EdmRelationshipNavigationProperty("DatabaseModel", "FK_ExcludedPath_SourceId", "ExcludedFolder")]
		[XmlIgnore]
        [SoapIgnore]
		public EntityCollection<ExcludedFolder> ExcludedFolders
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ExcludedFolder>("DatabaseModel.FK_ExcludedPath_SourceId", "ExcludedFolder");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ExcludedFolder>("DatabaseModel.FK_ExcludedPath_SourceId", "ExcludedFolder", value);
				}
			}
		}

		[DataMember]
		[EdmRelationshipNavigationProperty("DatabaseModel", "FK_PriorityFolder_SourceID", "PriorityFolder")]
		[XmlIgnore]
        [SoapIgnore]
		public EntityCollection<PriorityFolder> PriorityFolders
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PriorityFolder>("DatabaseModel.FK_PriorityFolder_SourceID", "PriorityFolder");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PriorityFolder>("DatabaseModel.FK_PriorityFolder_SourceID", "PriorityFolder", value);
				}
			}
		}

		[DataMember]
		[EdmRelationshipNavigationProperty("DatabaseModel", "Source_FacebookSetting", "FacebookSetting")]
		[XmlIgnore]
        [SoapIgnore]
		public EntityCollection<FacebookSetting> FacebookSettings
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FacebookSetting>("DatabaseModel.Source_FacebookSetting", "FacebookSetting");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<FacebookSetting>("DatabaseModel.Source_FacebookSetting", "FacebookSetting", value);
				}
			}
		}

		[DataMember]
		[EdmRelationshipNavigationProperty("DatabaseModel", "FK_FlickSetting_Source", "FlickrSetting")]
		[XmlIgnore]
        [SoapIgnore]
		public EntityCollection<FlickrSetting> FlickrSettings
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<FlickrSetting>("DatabaseModel.FK_FlickSetting_Source", "FlickrSetting");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<FlickrSetting>("DatabaseModel.FK_FlickSetting_Source", "FlickrSetting", value);
				}
			}
		}

		[DataMember]
		[EdmRelationshipNavigationProperty("DatabaseModel", "FK_PicasaSetting_Source", "PicasaSetting")]
		[XmlIgnore]
        [SoapIgnore]
		public EntityCollection<PicasaSetting> PicasaSettings
        {
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PicasaSetting>("DatabaseModel.FK_PicasaSetting_Source", "PicasaSetting");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PicasaSetting>("DatabaseModel.FK_PicasaSetting_Source", "PicasaSetting", value);
				}
			}
		}


		#endregion

		#region "Methods"

		/// <summary>
		/// Content is the wrapper when one is given and otherwise this entity, so the template
		/// binds against whichever object is passed. TryFindResource yields null when the key is
		/// missing, which leaves the control with no template. The brush caches the control's
		/// rendering as a bitmap.
		/// </summary>
		public BitmapCacheBrush GenerateThumbnail(SourceWrapper sourceWrapper = null)
		{
			var template = Application.Current.TryFindResource("SourceThumbnailTemplate") as DataTemplate;

			var content = new ContentControl
							  {
								  Content = sourceWrapper ?? (object)this,
								  ContentTemplate = template
							  };

			return new BitmapCacheBrush(content);
		}
		/// <summary>
		/// Copies the current Thumbnail reference rather than tracking it. A Thumbnail assigned
		/// after the flag was set stays out of the list until the flag is set again. With the flag
		/// false, the list brush is null.
		/// </summary>
		private void OnShowThumbnailInMediaListChanged()
        {
			this.ThumbnailInMediaList = ShowThumbnailInMediaList ? Thumbnail : null;
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// Online unless the stored drive type is 2, 3, 4 or 5. For example, 0 or 6 give true, and
		/// 3 gives false.
		/// </summary>
		public Boolean IsOnline
		{
			get
			{
				var driveType = DriveType;
				return driveType != 5 && driveType != 4 && driveType != 3 && driveType != 2;
			}
		}



		/// <summary>
		/// Not a mapped column. OnPropertyChanged raises PropertyChanged for bindings without the
		/// change-tracker reporting that the mapped setters use. The equality check keeps repeat
		/// assignments silent.
		/// </summary>
		public MediaSource MediaSource
		{
			get { return _mediaSource; }
			set
			{
				if (_mediaSource == value) return;
				
				_mediaSource = value;

				OnPropertyChanged("MediaSource");
			}
		}
		private MediaSource _mediaSource;

		/// <summary>
		/// Created on first read around PriorityFolders and then cached, so every later read
		/// returns the same wrapper instance.
		/// </summary>
		public ObservableCollection<PriorityFolder> ObservablePriorityFolders
		{
			get { return _observablePriorityFolders ?? (_observablePriorityFolders = new ObservableEntityCollection<PriorityFolder>(PriorityFolders)); }
		}
		private ObservableCollection<PriorityFolder> _observablePriorityFolders;

		/// <summary>
		/// A plain auto-property with no change notification, so bindings to it do not update when
		/// it is replaced.
		/// </summary>
		public Brush Thumbnail { get; set; }

		/// <summary>
		/// Like MediaSource, this notifies bindings only when the reference actually changes.
		/// </summary>
		public Brush ThumbnailInMediaList
		{
			get { return _thumbnailInMediaList; }
			set
			{
				if (_thumbnailInMediaList == value) return;

				_thumbnailInMediaList = value;

				OnPropertyChanged("ThumbnailInMediaList");
			}
		}
		private Brush _thumbnailInMediaList;

		#endregion
	}
}
