/*
 * Declares the WCF service contracts of the BeldeLor services, one interface per area:
 * authentication, barcodes, cliparts, contacts, customers, export, feedback, images, modeles and
 * papers. Every operation except GetBarcodeImage lists AldeTroServiceFault as a fault contract, so
 * its failures can reach clients as typed faults. Operations taking startIndex and count return a
 * StorageCollection, which holds one page of items with its paging numbers.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace BeldeLor.Services
{
    /// <summary>
    /// Detail object of the typed faults declared below. A service raises it by throwing
    /// FaultException&lt;AldeTroServiceFault&gt;, and a client catches that same generic type.
    /// </summary>
    [DataContract]
    public class AldeTroServiceFault
    {
        [DataMember]
        public int ErrorCode { get; set; }

        [DataMember]
        public string Operation { get; set; }

        [DataMember]
        public string Description { get; set; }
    }

    /// <summary>
    /// Handles sign-in, sign-out and account operations. User ids are doubles in IsAuthenticated
    /// and GetUserInformations, while ICustomerService addresses users with long ids.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IAuthenticationService
    {
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool IsAuthenticated(double userId, string userIp);

        /// <summary>
        /// Returns false for a rejected sign-in. Errors arrive as a AldeTroServiceFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool Authenticate(string email, string pass, string ip);

        /// <summary>
        /// Unauthenticate takes no argument naming a user, and neither do ChangePassword, AcceptSLA
        /// or CancelAccount. Which account these act on is therefore not chosen by anything the
        /// caller passes in.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool Unauthenticate();

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.UserDTO GetUserInformations(double clientId);

        /// <summary>
        /// Creates the account together with a first profile, given as a MessageContact, the type
        /// IContactService uses for both contacts and profiles. SLA acceptance and third-party
        /// acceptance arrive as two separate flags.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateAccount(string email, string pass, string prenom, string nom, bool abo_news,
                           string source, string ip, bool hasAcceptedSLA, bool hasAcceptedThirdParty, Contracts.MessageContact profile);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateAccountProfiles(Contracts.MessageContact profile);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool ChangePassword(string oldPass, string newPass);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool AcceptSLA();

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool CancelAccount(string reason);
    }

    /// <summary>
    /// Its single operation declares no fault contract, so barcode failures have no typed fault
    /// form. The result comes back as a string rather than bytes.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IBarcodeService
    {
        [OperationContract]
        string GetBarcodeImage(Contracts.BarcodeRequestDTO request);
    }

    /// <summary>
    /// Manages clipart categories and cliparts. Categories are listed per productId and are
    /// created, updated and deleted from a whole CategoryDTO. Cliparts go in as ClipartRequestDTO
    /// and come out as ClipartResponseDTO.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IClipartService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<Contracts.CategoryDTO> GetAllClipartCategories(int productId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateClipartCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool UpdateClipartCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteClipartCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateClipart(Contracts.ClipartRequestDTO clipart);

        /// <summary>
        /// Looks a clipart up by its string identifier, whereas DeleteClipart takes the int id, so
        /// callers must keep the right key for each call.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.ClipartResponseDTO GetClipartFromId(string identifier);

        /// <summary>
        /// GetCliparts and GetTextCliparts take identical parameters: a product, a category,
        /// country and keyword filters, and a startIndex/count window. Which cliparts each returns
        /// is decided by the implementation, not by any argument.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.ClipartResponseDTO> GetCliparts(int productId, int clipartCategoryId, IEnumerable<string> countries, List<string> keywords, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.ClipartResponseDTO> GetTextCliparts(int productId, int clipartCategoryId, IEnumerable<string> countries, List<string> keywords, int startIndex, int count);

        /// <summary>
        /// Updates a batch of cliparts in one call, while CreateClipart takes them one at a time. A
        /// single bool reports on the whole batch.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool UpdateClipart(IEnumerable<Contracts.ClipartRequestDTO> cliparts);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteClipart(int clipartId);
    }

    /// <summary>
    /// Manages contacts and profiles, both carried as MessageContact. Creation returns a long id
    /// and deletion takes a long, while GetContact and GetProfile take int ids.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IContactService
    {
        /// <summary>
        /// The whole CSV file travels inside one message as a byte array, so its size is bounded by
        /// the binding's message size limits.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool ImportContactsFromCsv(byte[] csvFileBytes);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        long CreateContact(Contracts.MessageContact contact);

        /// <summary>
        /// Returns one page of contacts in a StorageCollection. GetProfiles, by contrast, returns
        /// its profiles without paging.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.MessageContact> GetContacts(int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.MessageContact GetContact(int contactId);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool UpdateContact(Contracts.MessageContact contact);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteContact(long contactId);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        long CreateProfile(Contracts.MessageContact profile);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        IEnumerable<Contracts.MessageContact> GetProfiles();

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.MessageContact GetProfile(int profileId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool UpdateProfile(Contracts.MessageContact profile);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool DeleteProfile(long profileId);
    }

    /// <summary>
    /// Holds administrative operations on users. Deletion and recovery address a user by a long
    /// userMicroAppId, and GetUsers pages its results and narrows them with search and filter
    /// strings.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface ICustomerService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.UserDTO> GetUsers(string search, string filter, int startIndex, int count);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool CreateSuperUser(Contracts.UserDTO user);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string UpdateUser(Contracts.UserDTO customer);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool DeleteUser(long userMicroAppId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool RecoverCancelAccount(long userMicroAppId);
    }

    /// <summary>
    /// Sends an email to a list of recipients, with its images carried inline as ImageRequestDTO
    /// objects. A sender address and an authenticationSeed string are passed in the same call.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IExportService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool SendEmail(string title, string message,
                       string senderEmail, List<string> recipientEmails,
                       List<Contracts.ImageRequestDTO> images, string authenticationSeed);
    }

    /// <summary>
    /// Stores and reads feedback by mood. GetFeedbacks takes a mood along with the window, and
    /// DeleteFeedback needs both the mood and the rowKey, so callers must supply the pair to delete
    /// an entry.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IFeedbackService
    {
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateFeedback(Contracts.MessageFeedbackRequest feedback);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.MessageFeedbackResponse> GetFeedbacks(string mood, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteFeedback(string mood, string rowKey);
    }

    /// <summary>
    /// Manages image categories and images. CreateImage takes an ImageRequestDTO and returns the
    /// stored ImageResponseDTO. CreateImageShared and CreateImageSecure take an
    /// ImageSharedRequestDTO and return only a string, and the secure form adds an accessKey
    /// argument.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IImageService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<Contracts.CategoryDTO> GetAllImageCategories(int productId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateImageCategory(Contracts.CategoryDTO category);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool UpdateImageCategory(Contracts.CategoryDTO category);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool DeleteImageCategory(Contracts.CategoryDTO category);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.ImageResponseDTO CreateImage(Contracts.ImageRequestDTO imageUpload);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string CreateImageShared(Contracts.ImageSharedRequestDTO imageUpload);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string CreateImageSecure(Contracts.ImageSharedRequestDTO imageUpload, string accessKey);

        /// <summary>
        /// The privateImages flag is what sets GetImages apart from the clipart queries, which
        /// otherwise take the same filters and window.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.ImageResponseDTO> GetImages(int productId, int modeleCategoryId, bool privateImages, IEnumerable<string> countries, List<string> keywords, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.ImageResponseDTO GetImageFromId(string imageIdentifier);

        /// <summary>
        /// Shared image updates come in two parts: properties for a batch of images in one call,
        /// and the file for one image at a time. Both report through a string.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string UpdateImageSharedProperties(IEnumerable<Contracts.ImageSharedRequestDTO> image);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string UpdateImageSharedFile(Contracts.ImageSharedRequestDTO image);

        /// <summary>
        /// Plain and shared images have separate delete operations over the same int id type, so
        /// the caller must know which kind an id belongs to.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool DeleteImage(int imageId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteImageShared(int imageId);
    }

    /// <summary>
    /// Manages modele categories and modeles, both plain and shared. Unlike the other category
    /// operations, DeleteModeleCategory takes an int id rather than a CategoryDTO, and both create
    /// operations return an int.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IModeleService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<Contracts.CategoryDTO> GetAllModeleCategories(int productId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateModeleCategory(Contracts.CategoryDTO category);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool UpdateModeleCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteModeleCategory(int categoryId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int CreateModele(Contracts.ModeleDTO documentUpload);

        /// <summary>
        /// Takes a ModeleSharedDTO, which is the ModeleDTO plus validation, creator, description
        /// and countries. The shared file and thumbnails travel instead through
        /// UpdateModeleSharedFile in a ModeleSharedRequestDTO.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        int CreateModeleShared(Contracts.ModeleSharedDTO modele);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.ModeleDTO GetModeleFromUrl(string url);

        /// <summary>
        /// The three public queries differ only in their filter: one category, one paper kind, or a
        /// set of paper kinds. Each returns one page of ModeleDTO.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.ModeleDTO> GetPublicModelesFromModeleCategoryId(int modeleCategoryId, int startIndex, int count);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.ModeleDTO> GetPublicModelesFromPaperKindId(int paperKindId, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.ModeleDTO> GetPublicModelesFromPaperKindIds(IEnumerable<int> paperKindIds, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.ModeleDTO> GetModelesPrivate(int startIndex, int count);

        /// <summary>
        /// Takes a whole CategoryDTO, whereas GetModelesShared filters by product id, category id,
        /// countries and a search pattern.
        /// </summary>
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        Contracts.StorageCollection<Contracts.ModeleSharedDTO> GetCreatedModelesShared(Contracts.CategoryDTO modeleCategory, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.StorageCollection<Contracts.ModeleSharedDTO> GetModelesShared(int productId, int modeleCategoryId, IEnumerable<string> countries, string searchPattern, int startIndex, int count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool UpdateModeleProperties(Contracts.ModeleDTO modele);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string UpdateModeleSharedFile(Contracts.ModeleSharedRequestDTO modele);

        /// <summary>
        /// Applies to a batch of shared modeles with one int updateMode for the whole batch, and
        /// reports its outcome as a string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string UpdateModeleSharedProperties(IEnumerable<Contracts.ModeleSharedDTO> modeles, int updateMode);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string UpdateRankings(string rankingName, int categoryId, List<int> modeleSharedIds);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string DeleteModele(int modeleId);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string DeleteModeleShared(int modeleId);
    }

    /// <summary>
    /// Manages paper kind categories, paper kinds and papers. Most calls use int ids, but
    /// GetPaperInfo looks a paper up by its string reference and returns a PaperInformationDTO.
    /// CreatePaper and UpdatePaper report through a string.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IPaperService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<Contracts.CategoryDTO> GetAllPaperKindCategories(int productId);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool CreatePaperKindCategory(Contracts.CategoryDTO category);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        bool UpdatePaperKindCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeletePaperKindCategory(Contracts.CategoryDTO category);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        IEnumerable<Contracts.PaperKindDTO> GetAllPaperKinds(int productId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreatePaperKind(Contracts.PaperKindDTO paperKind);

        /// <summary>
        /// Updates a batch of paper kinds in one call, while CreatePaperKind and DeletePaperKind
        /// handle one at a time.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool UpdatePaperKind(IEnumerable<Contracts.PaperKindDTO> paperKinds);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeletePaperKind(int paperKindId);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Contracts.PaperInformationDTO GetPaperInfo(string paperReference);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string CreatePaper(Contracts.PaperDTO paper);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string UpdatePaper(Contracts.PaperDTO paper);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeletePaper(int paperId);
    }
}
