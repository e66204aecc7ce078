/*
 * Supplies localized interface strings for the activation screens from the embedded resource set
 * named Telranix.Tools.StringTable. A single ResourceManager is created on first use and then
 * reused, and each string property asks it for a fixed key together with the Culture override.
 * While Culture is null, lookups follow the current thread's UI culture. A key missing from the
 * resources yields null rather than an exception, so code that formats or displays these strings
 * should allow for that.
 */
namespace Telranix.Tools {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class StringTable {
        
        /// <summary>
        /// Created lazily by the ResourceManager getter and reused for every lookup afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null unless Culture is set; passing null to GetString makes the manager use the
        /// current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is empty, and every other member is static, so no instance is needed to
        /// read a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Builds the manager only on first access. The base name must equal the
                // namespace-qualified name of the embedded .resources file in this assembly, or
                // lookups fail with MissingManifestResourceException.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.Tools.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // The field is static, so setting this changes every later lookup through this class,
            // on every thread.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// The key is a string literal, so renaming the property leaves the lookup unchanged, while
        /// renaming the entry in the resources makes it return null. The lookup tries Culture, or
        /// else the UI culture, then its parent cultures, then the neutral resources.
        /// </summary>
        internal static string Activate {
            get {
                return ResourceManager.GetString("Activate", resourceCulture);
            }
        }
        
        internal static string ActivateApp {
            get {
                return ResourceManager.GetString("ActivateApp", resourceCulture);
            }
        }
        
        internal static string AlreadyActivated {
            get {
                return ResourceManager.GetString("AlreadyActivated", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string BadSerialNumber {
            get {
                return ResourceManager.GetString("BadSerialNumber", resourceCulture);
            }
        }
        
        internal static string ExpiredText {
            get {
                return ResourceManager.GetString("ExpiredText", resourceCulture);
            }
        }
        
        internal static string ExpireOneText {
            get {
                return ResourceManager.GetString("ExpireOneText", resourceCulture);
            }
        }
        
        internal static string ExpireText {
            get {
                return ResourceManager.GetString("ExpireText", resourceCulture);
            }
        }
        
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string InvalidSerialText {
            get {
                return ResourceManager.GetString("InvalidSerialText", resourceCulture);
            }
        }
        
        internal static string ProvideSerialText {
            get {
                return ResourceManager.GetString("ProvideSerialText", resourceCulture);
            }
        }
        
        internal static string Purchase {
            get {
                return ResourceManager.GetString("Purchase", resourceCulture);
            }
        }
        
        internal static string Quit {
            get {
                return ResourceManager.GetString("Quit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other properties, this is resolved on every read and not stored, so a change to
        /// Culture takes effect on the next access.
        /// </summary>
        internal static string RegistryKeyPathNotFound {
            get {
                return ResourceManager.GetString("RegistryKeyPathNotFound", resourceCulture);
            }
        }
        
        internal static string SerialNumberNotFound {
            get {
                return ResourceManager.GetString("SerialNumberNotFound", resourceCulture);
            }
        }
        
        internal static string SerialNumberNotFoundOrNotValid {
            get {
                return ResourceManager.GetString("SerialNumberNotFoundOrNotValid", resourceCulture);
            }
        }
        
        internal static string Try {
            get {
                return ResourceManager.GetString("Try", resourceCulture);
            }
        }
        
        internal static string ValidSerialText {
            get {
                return ResourceManager.GetString("ValidSerialText", resourceCulture);
            }
        }
        
        internal static string WelcomeToApp {
            get {
                return ResourceManager.GetString("WelcomeToApp", resourceCulture);
            }
        }
        
        internal static string YouNeedASerialNumber {
            get {
                return ResourceManager.GetString("YouNeedASerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the two after it follow the same pattern as the rest; their order here has
        /// no effect on lookup.
        /// </summary>
        internal static string ActivateProduct {
            get {
                return ResourceManager.GetString("ActivateProduct", resourceCulture);
            }
        }
        
        internal static string ConfirmQuit {
            get {
                return ResourceManager.GetString("ConfirmQuit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Resources added later need a matching property here before callers can read them by name
        /// through this class.
        /// </summary>
        internal static string FeatureLimited {
            get {
                return ResourceManager.GetString("FeatureLimited", resourceCulture);
            }
        }
    }
}
