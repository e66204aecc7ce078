/*
 * Defines the WCF contract for products, and every operation in it declares AldeTroServiceFault as
 * its typed fault. Whole products are created, duplicated, updated, deleted and generated by
 * integer id, and are listed in pages through a query with startIndex and count. AddToProduct,
 * UpdateInProduct and RemoveFromProduct change a single element of a product, which is passed as
 * an untyped object.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BeldeLor.Services.Contracts;

namespace BeldeLor.Services
{
    /// <summary>
    /// An empty Namespace leaves the contract's XML names unqualified. The known type lets the
    /// serializer carry a CategoryDTO where a parameter is declared as object.
    /// </summary>
    [ServiceContract(Namespace = "")]
    [ServiceKnownType(typeof(BeldeLor.Services.Contracts.CategoryDTO))]
    public interface IProductService
    {
        /// <summary>
        /// Any operation marked with this FaultContract can return a AldeTroServiceFault to the
        /// client instead of an untyped fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        IEnumerable<CountryDTO> GetCountries();

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int CreateProduct(ProductDTO productDTO);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int DuplicateProduct(int productToDuplicateID, ProductDTO product);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        StorageCollection<ProductDTO> GetProducts(string query, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int UpdateProduct(ProductDTO productDTO);

        /// <summary>
        /// Because elementDTO is typed as object, the element must be of a type the serializer
        /// knows, such as the registered CategoryDTO, or the incoming message cannot be read.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int AddToProduct(int productID, object elementDTO);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int UpdateInProduct(int productID, object elementDTO);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int RemoveFromProduct(int productID, object elementDTO);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int DeleteProduct(int productID);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int GenerateProduct(int productID);
    }
}
