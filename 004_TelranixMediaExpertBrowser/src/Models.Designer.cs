#pragma warning disable 1591

using System;
using System.Linq;

namespace Telranix.MediaExpert.Browser
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="FileScanSetting")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class FileScanSetting : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FileScanSetting object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="scanMyPictures">Initial value of the ScanMyPictures property.</param>
        /// <param name="scanMyDocuments">Initial value of the ScanMyDocuments property.</param>
        /// <param name="scanPublicPictures">Initial value of the ScanPublicPictures property.</param>
        /// <param name="scanPublicDocuments">Initial value of the ScanPublicDocuments property.</param>
        /// <param name="scanDesktop">Initial value of the ScanDesktop property.</param>
        public static FileScanSetting CreateFileScanSetting(global::System.Guid id, global::System.Boolean scanMyPictures, global::System.Boolean scanMyDocuments, global::System.Boolean scanPublicPictures, global::System.Boolean scanPublicDocuments, global::System.Boolean scanDesktop)
        {
            FileScanSetting fileScanSetting = new FileScanSetting();
            fileScanSetting.Id = id;
            fileScanSetting.ScanMyPictures = scanMyPictures;
            fileScanSetting.ScanMyDocuments = scanMyDocuments;
            fileScanSetting.ScanPublicPictures = scanPublicPictures;
            fileScanSetting.ScanPublicDocuments = scanPublicDocuments;
            fileScanSetting.ScanDesktop = scanDesktop;
            return fileScanSetting;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean ScanMyPictures
        {
            get
            {
                return _ScanMyPictures;
            }
            set
            {
                this.ReportPropertyChanging("ScanMyPictures");
                _ScanMyPictures = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanMyPictures");
            }
        }
        private global::System.Boolean _ScanMyPictures;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean ScanMyDocuments
        {
            get
            {
                return _ScanMyDocuments;
            }
            set
            {
                this.ReportPropertyChanging("ScanMyDocuments");
                _ScanMyDocuments = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanMyDocuments");
            }
        }
        private global::System.Boolean _ScanMyDocuments;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean ScanPublicPictures
        {
            get
            {
                return _ScanPublicPictures;
            }
            set
            {
                this.ReportPropertyChanging("ScanPublicPictures");
                _ScanPublicPictures = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanPublicPictures");
            }
        }
        private global::System.Boolean _ScanPublicPictures;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean ScanPublicDocuments
        {
            get
            {
                return _ScanPublicDocuments;
            }
            set
            {
                this.ReportPropertyChanging("ScanPublicDocuments");
                _ScanPublicDocuments = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanPublicDocuments");
            }
        }
        private global::System.Boolean _ScanPublicDocuments;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> SourceId
        {
            get
            {
                return _SourceId;
            }
            set
            {
                this.ReportPropertyChanging("SourceId");
                _SourceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SourceId");
            }
        }
        private Nullable<global::System.Guid> _SourceId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean ScanDesktop
        {
            get
            {
                return _ScanDesktop;
            }
            set
            {
                this.ReportPropertyChanging("ScanDesktop");
                _ScanDesktop = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ScanDesktop");
            }
        }
        private global::System.Boolean _ScanDesktop;

        #endregion

    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DatabaseModel", Name="FileWriteSafeGuard")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class FileWriteSafeGuard : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FileWriteSafeGuard object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="filename">Initial value of the Filename property.</param>
        public static FileWriteSafeGuard CreateFileWriteSafeGuard(global::System.Guid id, global::System.String filename)
        {
            FileWriteSafeGuard fileWriteSafeGuard = new FileWriteSafeGuard();
            fileWriteSafeGuard.Id = id;
            fileWriteSafeGuard.Filename = filename;
            return fileWriteSafeGuard;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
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
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Filename
        {
            get
            {
                return _Filename;
            }
            set
            {
                this.ReportPropertyChanging("Filename");
                _Filename = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Filename");
            }
        }
        private global::System.String _Filename;

        #endregion

        
        public void Commit()
        {
            Database objectContext = Database.Create();

            FileWriteSafeGuard itemToDelete = objectContext.FileWriteSafeGuards.FirstOrDefault(f => f.Id == this.Id);

            if (itemToDelete != null)
            {
                objectContext.DeleteObject(itemToDelete);
                objectContext.SaveChanges();
            }

            DeleteSafeFile(this.Id);
        }
        
        public static FileWriteSafeGuard Create(string filename, System.IO.Stream stream)
        {
            Guid id = Guid.NewGuid();

            string safeGuardFolder = AppEnvironment.FileWriteSafeGuardPath;

            string path = System.IO.Path.Combine(safeGuardFolder, id + ".tmp");

            const int BUFFER_SIZE = 8192;
            byte[] buffer = new byte[BUFFER_SIZE];
            System.IO.Directory.CreateDirectory(safeGuardFolder);
            using (System.IO.FileStream destination = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, buffer.Length))
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    destination.Write(buffer, 0, read);
            }

            Database objectContext = Database.Create();

            FileWriteSafeGuard safeGuard = FileWriteSafeGuard.CreateFileWriteSafeGuard(id, filename);
            objectContext.AddToFileWriteSafeGuards(safeGuard);
            objectContext.SaveChanges();

            stream.Position = 0;

            return safeGuard;
        }

        private static void DeleteSafeFile(Guid id)
        {
            string safeGuardFolder = AppEnvironment.FileWriteSafeGuardPath;

            string path = System.IO.Path.Combine(safeGuardFolder, id + ".tmp");

            try
            {
                System.IO.File.Delete(path);
            }
            catch (System.IO.IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

        }

        public void Rollback(System.IO.Stream stream)
        {
            stream.Position = 0;
            stream.SetLength(0);

            string safeGuardFolder = AppEnvironment.FileWriteSafeGuardPath;

            string path = System.IO.Path.Combine(safeGuardFolder, this.Id + ".tmp");
            const int BUFFER_SIZE = 8192;
            byte[] buffer = new byte[BUFFER_SIZE];
            using (System.IO.FileStream source = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    stream.Write(buffer, 0, read);
            }

            stream.Close();

            Database objectContext = Database.Create();

            FileWriteSafeGuard itemToDelete = objectContext.FileWriteSafeGuards.FirstOrDefault(f => f.Id == this.Id);

            objectContext.DeleteObject(itemToDelete);
            objectContext.SaveChanges();

            DeleteSafeFile(this.Id);
        }
    }

    #endregion

}

#pragma warning restore 1591
