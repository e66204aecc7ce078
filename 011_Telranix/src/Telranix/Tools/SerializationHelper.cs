/*
 * Decides an application's licensing outcome. It points SnapImport.SnapMapping at a Guid and key
 * name and reads the status, and LegacyCheck and Check show a dialog when the product is not
 * usable and registered. When a dialog closes with true, the status is read again and mapped to a
 * SerialResult. Shareware gives one of the two trial results depending on ExpireMode, Registered
 * gives Complete, and anything else gives Error. Closing the dialog any other way gives Cancel.
 * QuietCheck applies the same mapping with no UI. Each method first clears ActivProdFlag, and that
 * flag decides whether ActivProd is called when the result is Cancel.
 */
#region Using directives

using System;
using System.Windows;

#endregion

namespace Telranix.Tools
{
    /// <summary>
    /// Check the serialization
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// define the days before showing the dialog window
        /// </summary>
        public static int DaysBeforeShowingWindow = 1;
        /// <summary>
        /// dynamic value Test for Serial
        /// </summary>
        public static int Test = 1;

        /// <summary>
        /// Check the serialization in using the legacy window
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="guid"></param>
        /// <param name="keyName"></param>
        /// <param name="buyUrl"></param>
        /// <param name="featureLimitedMessage"></param>
        /// <param name="showQuitButton"></param>
        /// <returns></returns>
        public static SerialResult LegacyCheck(string appName, Guid guid, string keyName, string buyUrl, string featureLimitedMessage, bool showQuitButton = true)
        {
            // Every path below assigns the result explicitly.
            SerialResult serialResult = SerialResult.Cancel;

            // The flag is cleared first so the later test only sees an ActivProd call made during
            // this run, such as the one in the control's OnSerialNumberChanged.
            SnapImport.SnapMapping.ActivProdFlag = false;
            // The Guid and key name are set on SnapMapping before the first status read.
            SnapImport.SnapMapping.Guid = guid.ToString();
            SnapImport.SnapMapping.KeyName = keyName;

            SnapImport.SNInfo sni = SnapImport.SnapMapping.GetSNI();

            bool hasError = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

            // A usable Registered status returns Complete with no dialog. Any error, or any other
            // install mode, shows the dialog.
            if (hasError || sni.InstallMode != SnapImport.InstallMode.Registered)
            {
                // The legacy dialog gets null for the URL before buyUrl and for the promotion URL.
                // showQuitButton defaults to true.
                LegacySerializationDialog serializationDialog = new LegacySerializationDialog(appName, guid, keyName, null, buyUrl, /*promotionUrl*/ null, featureLimitedMessage, showQuitButton);

                try
                {
                    // Setting Owner can throw, for example when there is no current Application.
                    // The exception is swallowed and the dialog opens without an owner.
                    serializationDialog.Owner = System.Windows.Application.Current.MainWindow;
                }
                catch (Exception)
                {
                    // NOTICE: Do nothing...
                }

                // ShowDialog blocks until the dialog closes. Both null and false count as Cancel.
                bool? result = serializationDialog.ShowDialog();
                if (result != null && result.Value)
                {
                    // The status is read again because a serial may have been added while the
                    // dialog was open.
                    sni = SnapImport.SnapMapping.GetSNI();

                    bool hasError2 = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

                    bool expired    = !hasError2 && sni.InstallMode == SnapImport.InstallMode.Shareware;
                    bool registered = !hasError2 && sni.InstallMode == SnapImport.InstallMode.Registered;
                    if (expired)
                    {
                        // Shareware with ExpireMode None is feature-limited. Any other ExpireMode
                        // counts as duration-limited.
                        serialResult = sni.ExpireMode == SnapImport.ExpireMode.None ? SerialResult.TrialFeatureLimited : SerialResult.TrialDurationLimited;
                    }
                    else if (registered)
                    {
                        serialResult = SerialResult.Complete;
                    }
                    else
                    {
                        serialResult = SerialResult.Error;
                    }
                }
                else
                {
                    serialResult = SerialResult.Cancel;
                }
            }
            else
            {
                serialResult = SerialResult.Complete;
            }

            //
            // The dialog does not call ActivProd, must call it now to tell SerialMan to save it's state
            //
            if (serialResult == SerialResult.Cancel)
            {
                // ActivProd runs only for Cancel, and only when the flag is still false. An
                // activation already done during the dialog is therefore not repeated.
                if (!SnapImport.SnapMapping.ActivProdFlag)
                {
                    SnapImport.SnapMapping.ActivProd();
                }
            }

            return serialResult;
        }

        /// <summary>
        /// Quiet check of serialization
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static SerialResult QuietCheck(Guid guid, string keyName)
        {
            // Same reset and status read as LegacyCheck, but no dialog. Every status maps directly
            // to a result, and an error or an install mode other than Registered or Shareware
            // gives Error.
            SerialResult serialResult = SerialResult.Cancel;

            SnapImport.SnapMapping.ActivProdFlag = false;
            SnapImport.SnapMapping.Guid = guid.ToString();
            SnapImport.SnapMapping.KeyName = keyName;

            SnapImport.SNInfo sni = SnapImport.SnapMapping.GetSNI();

            bool hasError   = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

            bool expired    = !hasError && sni.InstallMode == SnapImport.InstallMode.Shareware;
            bool registered = !hasError && sni.InstallMode == SnapImport.InstallMode.Registered;
            if (expired)
            {
                // Uses the same ExpireMode rule as LegacyCheck for the two trial results.
                serialResult = sni.ExpireMode == SnapImport.ExpireMode.None ? SerialResult.TrialFeatureLimited : SerialResult.TrialDurationLimited;
            }
            else if (registered)
            {
                serialResult = SerialResult.Complete;
            }
            else
            {
                serialResult = SerialResult.Error;
            }

            //
            // The dialog does not call ActivProd, must call it now to tell SerialMan to save it's state
            //
            if (serialResult == SerialResult.Cancel)
            {
                if (!SnapImport.SnapMapping.ActivProdFlag)
                {
                    SnapImport.SnapMapping.ActivProd();
                }
            }

            return serialResult;
        }

        /// <summary>
        /// Check the serialization
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="guid"></param>
        /// <param name="keyName"></param>
        /// <param name="buyUrl"></param>
        /// <param name="featureLimitedMessage"></param>
        /// <param name="promoUrl"></param>
        /// <param name="canTry"></param>
        /// <returns></returns>
        public static SerialResult Check(string appName, Guid guid, string keyName, string buyUrl, string featureLimitedMessage, string promoUrl, bool canTry = true)
        {
            // The dialog depends on promoUrl. Without one, the legacy dialog is shown with its
            // quit button and canTry is ignored. With one, SerializationDialog receives both
            // promoUrl and canTry.
            SerialResult serialResult = SerialResult.Cancel;

            SnapImport.SnapMapping.ActivProdFlag = false;
            SnapImport.SnapMapping.Guid = guid.ToString();
            SnapImport.SnapMapping.KeyName = keyName;

            SnapImport.SNInfo sni = SnapImport.SnapMapping.GetSNI();
                
            bool hasError   = sni.SNError != 0 || sni.SNState != SnapImport.SNState.Valid;

            bool registered = !hasError && sni.InstallMode == SnapImport.InstallMode.Registered;
            if (hasError || !registered)
            {
                //
                // The promotion and limited message as dialog mod
                //
                bool? result;
                if (string.IsNullOrEmpty(promoUrl))
                {
                    LegacySerializationDialog serializationDialog = new LegacySerializationDialog(appName, guid, keyName, null, buyUrl, null, featureLimitedMessage, true);
                    try
                    {
                        serializationDialog.Owner = System.Windows.Application.Current.MainWindow;
                    }
                    catch (Exception)
                    {
                        // NOTICE: Do nothing...
                    }

                    result = serializationDialog.ShowDialog();
                }
                else
                {
                    SerializationDialog serializationDialog = new SerializationDialog(appName, guid, keyName, null, buyUrl, null, featureLimitedMessage, promoUrl, canTry);
                    // DaysLeft comes from ExpireValue. For example, 10 with Days gives 10, and 2
                    // with Weeks gives 14.
                    switch (sni.ExpireMode)
                    {
                        case SnapImport.ExpireMode.Days:
                            serializationDialog.DaysLeft = sni.ExpireValue;
                            break;

                        case SnapImport.ExpireMode.Weeks:
                            serializationDialog.DaysLeft = sni.ExpireValue * 7;
                            break;

                        default:
                            serializationDialog.DaysLeft = 2;   // Just to be able to get the default 'Try'
                            break;
                    }

                    try
                    {
                        serializationDialog.Owner = System.Windows.Application.Current.MainWindow;
                    }
                    catch (Exception)
                    {
                        // NOTICE: Do nothing...
                    }

                    result = serializationDialog.ShowDialog();
                }

                if (result != null && result.Value)
                {
                    sni = SnapImport.SnapMapping.GetSNI();

                    // These conditions repeat the hasError test inline, so an error status fails
                    // both of them and leads to Error.
                    bool expired    = sni.SNError == 0 && sni.SNState == SnapImport.SNState.Valid && sni.InstallMode == SnapImport.InstallMode.Shareware;
                    bool registered2 = sni.SNError == 0 && sni.SNState == SnapImport.SNState.Valid && sni.InstallMode == SnapImport.InstallMode.Registered;
                    if (expired)
                    {
                        serialResult = sni.ExpireMode == SnapImport.ExpireMode.None ? SerialResult.TrialFeatureLimited : SerialResult.TrialDurationLimited;
                    }
                    else if (registered2)
                    {
                        serialResult = SerialResult.Complete;
                    }
                    else
                    {
                        serialResult = SerialResult.Error;
                    }
                }
                else
                {
                    serialResult = SerialResult.Cancel;
                }
            }
            else
            {
                serialResult = SerialResult.Complete;
            }

            //
            // The dialog does not call ActivProd, must call it now to tell SerialMan to save it's state
            //
            if (serialResult == SerialResult.Cancel)
            {
                // Same guard as in LegacyCheck: ActivProd runs only if nothing during this call
                // set the flag.
                if (!SnapImport.SnapMapping.ActivProdFlag)
                {
                    SnapImport.SnapMapping.ActivProd();
                }
            }

            return serialResult;
        }
    }
}
