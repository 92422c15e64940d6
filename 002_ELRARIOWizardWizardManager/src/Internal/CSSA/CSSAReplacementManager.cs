/*
 * Builds generated C# source fragments for a client/server project and adds each one to a
 * dictionary under its "//$...$" placeholder key. The three entry points pick which keys to fill.
 * Every fragment is computed only from the CSSAData passed in: its Mode, its logging, sync and
 * service sub-data, and the Username, Password, ClientKey and ServerKey items. Some fragments
 * depend on each other. Events declared by the "new events" generators are subscribed by the
 * constructor generators to handlers emitted by the "new functions" generators, so their mode
 * tests decide together whether the generated code refers only to members it also declares.
 */
using ELRARIO.Wizard.WizardManager.Internal.Common;
using ELRARIOFile.Data.CSSA;
using System;
using System.Collections.Generic;
using ELRARIOFile.Enums;

namespace ELRARIO.Wizard.WizardManager.Internal.CSSA
{
    internal static class CSSAReplacementManager
    {
        /// <summary>
        /// Fills the client keys, with "Client.log" as the log file name. Dictionary.Add throws
        /// ArgumentException on a duplicate key. This method, ReplaceServerStrings and
        /// ReplaceCSSAStrings all add "//$messageproperties$", so only one of them may run on the
        /// same dictionary, and that dictionary must not already hold any of these keys.
        /// </summary>
        internal static void ReplaceClientStrings(Dictionary<string, string> replacementsDictionary, CSSAData data)
        {
            replacementsDictionary.Add("//$clientmainfuncattributes$", GenerateMainFunctionAttributes(data, "Client.log"));
            replacementsDictionary.Add("//$clientnewevents$", GenerateClientNewEvents(data));
            replacementsDictionary.Add("//$clientnewfunctions$", GenerateClientNewFunctions(data));
            replacementsDictionary.Add("//$clientclasstributes$", GenerateClientClassAttributes(data));
            replacementsDictionary.Add("//$clientconstructor$", GenerateClientConstructor(data));
            replacementsDictionary.Add("//$clientproperties$", GenerateClientProperties(data));
            replacementsDictionary.Add("//$clientconestablishedfunc$", GenerateClientConnectionEstablishedFunctionBody(data));
            replacementsDictionary.Add("//$messageproperties$", CommonReplacementManager.GenerateMessageProperties(data.DataMessage));
        }
        
        /// <summary>
        /// Server counterpart of ReplaceClientStrings, using "Server.log". It has no
        /// connection-established key, because that fragment is only generated for the client.
        /// </summary>
        internal static void ReplaceServerStrings(Dictionary<string, string> replacementsDictionary, CSSAData data)
        {
            replacementsDictionary.Add("//$servermainfuncattributes$", GenerateMainFunctionAttributes(data, "Server.log"));
            replacementsDictionary.Add("//$servernewevents$", GenerateServerNewEvents(data));
            replacementsDictionary.Add("//$servernewfunctions$", GenerateServerNewFunctions(data));
            replacementsDictionary.Add("//$serverclasstributes$", GenerateServerClassAttributes(data));
            replacementsDictionary.Add("//$serverconstructor$", GenerateServerConstructor(data));
            replacementsDictionary.Add("//$serverproperties$", GenerateServerProperties(data));
            replacementsDictionary.Add("//$messageproperties$", CommonReplacementManager.GenerateMessageProperties(data.DataMessage));
        }
        

        /// <summary>
        /// Adds the union of the client and server keys, with the shared "//$messageproperties$"
        /// entry added once. This lets a single dictionary serve both sides without a duplicate-key
        /// exception.
        /// </summary>
        internal static void ReplaceCSSAStrings(Dictionary<string, string> replacementsDictionary, CSSAData data)
        {
            replacementsDictionary.Add("//$clientmainfuncattributes$", GenerateMainFunctionAttributes(data, "Client.log"));
            replacementsDictionary.Add("//$clientnewevents$", GenerateClientNewEvents(data));
            replacementsDictionary.Add("//$clientnewfunctions$", GenerateClientNewFunctions(data));
            replacementsDictionary.Add("//$clientclasstributes$", GenerateClientClassAttributes(data));
            replacementsDictionary.Add("//$clientconstructor$", GenerateClientConstructor(data));
            replacementsDictionary.Add("//$clientproperties$", GenerateClientProperties(data));
            replacementsDictionary.Add("//$clientconestablishedfunc$", GenerateClientConnectionEstablishedFunctionBody(data));
            replacementsDictionary.Add("//$servermainfuncattributes$", GenerateMainFunctionAttributes(data, "Server.log"));
            replacementsDictionary.Add("//$servernewevents$", GenerateServerNewEvents(data));
            replacementsDictionary.Add("//$servernewfunctions$", GenerateServerNewFunctions(data));
            replacementsDictionary.Add("//$serverclasstributes$", GenerateServerClassAttributes(data));
            replacementsDictionary.Add("//$serverconstructor$", GenerateServerConstructor(data));
            replacementsDictionary.Add("//$serverproperties$", GenerateServerProperties(data));
            replacementsDictionary.Add("//$messageproperties$", CommonReplacementManager.GenerateMessageProperties(data.DataMessage));
        }

        #region Common

        /// <summary>
        /// The mode's enum name is pasted in as a ELRARIOModeType member. For example,
        /// ModeType.NonSecureAuthentication gives "ELRARIOModeType.NonSecureAuthentication", so the two enums' member
        /// names must match.
        /// </summary>
        private static string GenerateMainFunctionAttributes(CSSAData data, string safeLogFileName)
        {
            // The result is the logging text, then the sync text, then the mode attribute,
            // concatenated in that order with nothing between them. Any separators must therefore
            // come from the CommonReplacementManager outputs.
            string value = CommonReplacementManager.GenerateLoggingAttributes(data.DataLogging, safeLogFileName);
            value += CommonReplacementManager.GenerateSynchronizationAttributes(data.DataSync);
            value += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOMode(ELRARIOModeKind = ELRARIO.Attributes.CSSA.ELRARIOModeType." + data.Mode + ")]";
            return value;
        }

        #endregion

        #region Client

        /// <summary>
        /// Any mode other than NonSecure and Secure gets the Authentication delegate and event. The
        /// client constructor subscribes to this event in the authentication modes, so these mode
        /// checks must stay in step with it.
        /// </summary>
        private static string GenerateClientNewEvents(CSSAData data)
        {
            // Non-empty only for modes other than NonSecure and Secure. The Authenticated event
            // declared here is what GenerateClientConstructor subscribes to.
            if(data.Mode == ModeType.NonSecure || data.Mode == ModeType.Secure)
            {
                return string.Empty;
            }

            string value = System.Environment.NewLine;
            value += "\t\tpublic delegate void Authentication(string metadata, bool success);" + System.Environment.NewLine;
            value += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOClientAuthenticatedEvent]" + System.Environment.NewLine;
            value += "\t\tpublic event Authentication Authenticated;" + System.Environment.NewLine;
            return value;
        }

        /// <summary>
        /// Emits the Client_Authenticated handler that the constructor wires to Authenticated. It
        /// sets this.isConnected only when success is true; the failure branch is left as an empty
        /// block.
        /// </summary>
        private static string GenerateClientNewFunctions(CSSAData data)
        {
            if(data.Mode == ModeType.NonSecure || data.Mode == ModeType.Secure)
            {
                return string.Empty;
            }

            string value = System.Environment.NewLine;
            value += "\t\tprivate void Client_Authenticated(string metadata, bool success)" + System.Environment.NewLine;
            value += "\t\t{" + System.Environment.NewLine;
            value += "\t\t\tif (success)" + System.Environment.NewLine;
            value += "\t\t\t{" + System.Environment.NewLine;
            value += "\t\t\t\t//success" + System.Environment.NewLine;
            value += "\t\t\t\tthis.isConnected = true;" + System.Environment.NewLine;
            value += "\t\t\t}" + System.Environment.NewLine;
            value += "\t\t\telse" + System.Environment.NewLine;
            value += "\t\t\t{" + System.Environment.NewLine;
            value += "\t\t\t\t//error" + System.Environment.NewLine;
            value += "\t\t\t}" + System.Environment.NewLine;
            value += "\t\t}" + System.Environment.NewLine;

            return value;
        }

        /// <summary>
        /// Handles items whose IsProperty is false, which become named arguments of the client
        /// class attribute. Items with IsProperty true go to GenerateClientProperties and
        /// GenerateClientConstructor instead, so each non-null item is emitted in exactly one of
        /// the two forms.
        /// </summary>
        private static string GenerateClientClassAttributes(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceClassAttributes(data.DataService);

            // SecureAuthentication passes both this test and the one below, so it can carry
            // username, password and key arguments together.
            if (data.Mode == ModeType.NonSecureAuthentication || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.Username != null && !data.Username.IsProperty)
                {
                    // Value is inserted between quotes exactly as stored, so it becomes a C#
                    // string literal in the generated code.
                    attrVal += "ELRARIOClientUsername = \"" + data.Username.Value + "\", ";
                }
                if (data.Password != null && !data.Password.IsProperty)
                {
                    attrVal += "ELRARIOClientPassword = \"" + data.Password.Value + "\", ";
                }
            }
            // Only the encrypted modes carry a client key. In any other mode ClientKey is ignored
            // even when it is set.
            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ClientKey != null && !data.ClientKey.IsProperty)
                {
                    attrVal += "ELRARIOClientEncryptKey = \"" + data.ClientKey.Value + "\", ";
                }
            }

            // Empty when the service attributes are null or empty and no fragment was added. The
            // attribute is then emitted bare, with no parentheses.
            if (string.IsNullOrEmpty(attrVal))
            {
                return "[ELRARIO.Attributes.CSSA.ELRARIOClient]";
            }

            // Every appended fragment ends with ", ", and the last two characters are cut off. For
            // example, "ELRARIOClientUsername = \"u\", " becomes
            // "[ELRARIO.Attributes.CSSA.ELRARIOClient(ELRARIOClientUsername = \"u\")]". Any new fragment must
            // keep that trailing ", ".
            string value = "[ELRARIO.Attributes.CSSA.ELRARIOClient(";
            // The two-character cut applies to the whole string, including the part from
            // GenerateServiceClassAttributes. That output must also end in ", " when non-empty, or
            // real characters would be removed.
            value += attrVal.Remove(attrVal.Length - 2);
            value += ")]";
            return value;
        }
        #endregion

        #region ClientIde

        /// <summary>
        /// Emits an attributed auto-property for each item whose IsProperty is true, in the same
        /// modes as the attribute form. Each block ends with a blank line.
        /// </summary>
        private static string GenerateClientProperties(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceProperties(data.DataService);

            if (data.Mode == ModeType.NonSecureAuthentication || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.Username != null && data.Username.IsProperty)
                {
                    attrVal += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOClientUsername]" + System.Environment.NewLine;
                    attrVal += "\t\tpublic string Username  { get; set; }" + System.Environment.NewLine;
                    attrVal += System.Environment.NewLine;
                }
                if (data.Password != null && data.Password.IsProperty)
                {
                    attrVal += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOClientPassword]" + System.Environment.NewLine;
                    attrVal += "\t\tpublic string Password  { get; set; }" + System.Environment.NewLine;
                    attrVal += System.Environment.NewLine;
                }
            }
            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ClientKey != null && data.ClientKey.IsProperty)
                {
                    attrVal += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOClientEncryptKey]" + System.Environment.NewLine;
                    attrVal += "\t\tpublic string EncryptKey { get; set; }" + System.Environment.NewLine;
                    attrVal += System.Environment.NewLine;
                }
            }
            
            // With nothing to emit, the placeholder is replaced by an empty string rather than a
            // lone newline.
            if (string.IsNullOrEmpty(attrVal))
            {
                return string.Empty;
            }
            // The leading newline starts the fragment on its own line after the placeholder
            // position.
            return System.Environment.NewLine + attrVal;
        }

        /// <summary>
        /// Builds constructor statements. In the authentication modes it subscribes
        /// Client_Authenticated to Authenticated, then assigns initial values to the properties
        /// that GenerateClientProperties declares under the same conditions.
        /// </summary>
        private static string GenerateClientConstructor(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceConstructor(data.DataService);

            if (data.Mode == ModeType.NonSecureAuthentication || data.Mode == ModeType.SecureAuthentication)
            {
                // This subscription is emitted only for the two authentication modes.
                // GenerateClientNewEvents and GenerateClientNewFunctions emit the event and
                // handler for every mode except NonSecure and Secure, so these two mode tests only
                // agree while ModeType has no other members.
                attrVal += "\t\t\tthis.Authenticated += new Authentication(Client_Authenticated);" + System.Environment.NewLine;

                if (data.Username != null && data.Username.IsProperty)
                {
                    // The property value is baked into the constructor as a string literal, the
                    // same way the attribute form bakes it into an attribute argument.
                    attrVal += "\t\t\tthis.Username = \"" + data.Username.Value + "\";" + System.Environment.NewLine;
                }

                if (data.Password != null && data.Password.IsProperty)
                {
                    attrVal += "\t\t\tthis.Password = \"" + data.Password.Value + "\";" + System.Environment.NewLine;
                }
            }
            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ClientKey != null && data.ClientKey.IsProperty)
                {
                    attrVal += "\t\t\tthis.EncryptKey = \"" + data.ClientKey.Value + "\";" + System.Environment.NewLine;
                }
            }
            
            if (string.IsNullOrEmpty(attrVal))
            {
                return string.Empty;
            }
            return System.Environment.NewLine + attrVal;
        }

        /// <summary>
        /// Decides where the client marks itself connected. In the authentication modes the result
        /// is empty, because Client_Authenticated sets isConnected after a successful login. For
        /// example, Secure yields a newline followed by "this.isConnected = true;", while
        /// SecureAuthentication yields "".
        /// </summary>
        private static string GenerateClientConnectionEstablishedFunctionBody(CSSAData data)
        {
            if(data.Mode == ModeType.NonSecureAuthentication || data.Mode == ModeType.SecureAuthentication)
            {
                return string.Empty;
            }
            else
            {
                return System.Environment.NewLine + "this.isConnected = true;";
            }            
        }

        #endregion

        #region Server

        /// <summary>
        /// Declares the server authentication hook, the Authenticate event of type
        /// CheckCredentials, and the Metadata event of type ExtractMetaData. Both are emitted for
        /// every mode except NonSecure and Secure.
        /// </summary>
        private static string GenerateServerNewEvents(CSSAData data)
        {
            if (data.Mode == ModeType.NonSecure || data.Mode == ModeType.Secure)
            {
                return string.Empty;
            }

            string value = System.Environment.NewLine;
            value += "\t\tpublic delegate bool CheckCredentials(string clientId, string username, string password);" + System.Environment.NewLine;
            value += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOServerAuthenticateEvent]" + System.Environment.NewLine;
            value += "\t\tpublic event CheckCredentials Authenticate;" + System.Environment.NewLine;
            value += System.Environment.NewLine;
            value += "\t\tpublic delegate string ExtractMetaData(string username);" + System.Environment.NewLine;
            value += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOServerMetaDataEvent]" + System.Environment.NewLine;
            value += "\t\tpublic event ExtractMetaData Metadata;" + System.Environment.NewLine;

            return value;
        }

        /// <summary>
        /// Emits default handlers for the server events. Server_Authenticate returns true for any
        /// credentials. Server_Metadata builds a string from the username; for example, "u" gives
        /// "Metadata for user: u".
        /// </summary>
        private static string GenerateServerNewFunctions(CSSAData data)
        {
            if ((data.Mode == ModeType.NonSecure || data.Mode == ModeType.Secure))
            {
                return string.Empty;
            }

            string value = System.Environment.NewLine;
            value += "\t\tprivate bool Server_Authenticate(string clientId, string username, string password)" + System.Environment.NewLine;
            value += "\t\t{" + System.Environment.NewLine;
            value += "\t\t\treturn true;" + System.Environment.NewLine;
            value += "\t\t}" + System.Environment.NewLine;
            value += System.Environment.NewLine;
            value += "\t\tprivate string Server_Metadata(string username)" + System.Environment.NewLine;
            value += "\t\t{" + System.Environment.NewLine;
            value += "\t\t\treturn \"Metadata for user: \" + username;" + System.Environment.NewLine;
            value += "\t\t}" + System.Environment.NewLine;

            return value;
        }


        /// <summary>
        /// The server attribute carries only the decrypt key. Username and password exist only on
        /// the client side, so the server never receives them as attribute arguments.
        /// </summary>
        private static string GenerateServerClassAttributes(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceClassAttributes(data.DataService);

            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ServerKey != null && !data.ServerKey.IsProperty)
                {
                    attrVal += "ELRARIOServerDecryptKey = \"" + data.ServerKey.Value + "\", ";
                }
            }

            if (string.IsNullOrEmpty(attrVal))
            {
                return "[ELRARIO.Attributes.CSSA.ELRARIOServer]";
            }
            // This follows the same trailing ", " rule as the client. For example, a ServerKey
            // with Value "k" and IsProperty false, plus empty service attributes, gives
            // "[ELRARIO.Attributes.CSSA.ELRARIOServer(ELRARIOServerDecryptKey = \"k\")]".
            string value = "[ELRARIO.Attributes.CSSA.ELRARIOServer(";
            value += attrVal.Remove(attrVal.Length - 2);
            value += ")]";
            return value;
        }

        /// <summary>
        /// Wires both server events to the handlers from GenerateServerNewFunctions in the two
        /// authentication modes. It also assigns DecryptKey when the key is emitted as a property.
        /// </summary>
        private static string GenerateServerConstructor(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceConstructor(data.DataService);

            // Like the client constructor, this tests for the two authentication modes, while the
            // matching event and handler generators test for everything except NonSecure and
            // Secure.
            if (data.Mode == ModeType.NonSecureAuthentication || data.Mode == ModeType.SecureAuthentication)
            {
                attrVal += "\t\t\tthis.Authenticate += new CheckCredentials(Server_Authenticate);" + System.Environment.NewLine;
                attrVal += "\t\t\tthis.Metadata += new ExtractMetaData(Server_Metadata);" + System.Environment.NewLine;
            }
            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ServerKey != null && data.ServerKey.IsProperty)
                {
                    // Pairs with the DecryptKey property declared by GenerateServerProperties
                    // under the same condition, so the assignment only appears when that property
                    // exists.
                    attrVal += "\t\t\tthis.DecryptKey = \"" + data.ServerKey.Value + "\";" + System.Environment.NewLine;
                }
            }
            
            if (string.IsNullOrEmpty(attrVal))
            {
                return string.Empty;
            }
            return System.Environment.NewLine + attrVal;
        }

        /// <summary>
        /// Declares the DecryptKey property only for encrypted modes and only when ServerKey has
        /// IsProperty set. Otherwise the key travels in the class attribute, or not at all.
        /// </summary>
        private static string GenerateServerProperties(CSSAData data)
        {
            var attrVal = CommonReplacementManager.GenerateServiceProperties(data.DataService);

            if (data.Mode == ModeType.Secure || data.Mode == ModeType.SecureAuthentication)
            {
                if (data.ServerKey != null && data.ServerKey.IsProperty)
                {
                    attrVal += "\t\t[ELRARIO.Attributes.CSSA.ELRARIOServerDecriptKey]" + System.Environment.NewLine;
                    attrVal += "\t\tpublic string DecryptKey { get; set; }" + System.Environment.NewLine;
                    attrVal += System.Environment.NewLine;
                }
            }
            
            // As on the client, an empty result removes the placeholder without leaving a blank
            // line.
            if (string.IsNullOrEmpty(attrVal))
            {
                return string.Empty;
            }
            return System.Environment.NewLine + attrVal;
        }

        #endregion

    }
}
