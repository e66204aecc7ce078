/*
 * Minimal Entity Framework entity with a single integer key and no other columns or relationships.
 */
namespace Telranix.AldeTro.Data {
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;

    [Serializable()]
    [DataContract(IsReference = true)]
    [EdmEntityType(NamespaceName="DatabaseModel", Name="ColorLabel")]
    public class ColorLabel : EntityObject {
        public static ColorLabel CreateColorLabel(int id) {
            return new ColorLabel
            {
                Id = id
            };
        }

        private int _Id;
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                // The equality check keeps a same-value write from reporting a key change, which a
                // tracking context would refuse for an attached entity.
                if ((this._Id != value)) {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
    }
}
