/*
 * Builds fragments of C# source text from wizard data: logging and lock attributes, service
 * attribute arguments, constructor assignments, service properties and message members. Each
 * method returns a string for the caller to insert into generated code, and none keeps state
 * between calls. A service name or URL goes one of two ways, chosen by its IsProperty flag: into
 * class attribute arguments, or into a property declaration plus a matching constructor
 * assignment.
 */
using System;

namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
    static class CommonReplacementManager
    {
        internal static string GenerateLoggingAttributes(
            ELRARIOFile.Data.Common.LoggingData data, 
            string safeLogFileName)
        {
            // The first line has no leading indent, but continuation lines use eleven tabs. The
            // caller therefore decides where the attribute starts. Each level value's string form
            // becomes an enum member name in the output.
            string newContent = $@"[ELRARIO.Attributes.Common.ELRARIOLogging(ELRARIODebugLevelMin = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.{data.DebugMin}," + Environment.NewLine;
            newContent += $"\t\t\t\t\t\t\t\t\t\t\tELRARIODebugLevelMax = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.{data.DebugMax}," + Environment.NewLine;
            newContent += $"\t\t\t\t\t\t\t\t\t\t\tELRARIORollerLevelMin = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.{data.RollingMin}," + Environment.NewLine;
            // This line ends without a comma, because both branches below add the comma together
            // with the file name argument.
            newContent += $"\t\t\t\t\t\t\t\t\t\t\tELRARIORollerLevelMax = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.{data.RollingMax}";

            // A null or empty rolling file name falls back to the caller's safeLogFileName. Either
            // branch closes the attribute with ")]" and a newline. The name is escaped for the
            // string literal.
            if (String.IsNullOrEmpty(data.RollingFileName))
            {
                newContent += $@"," + Environment.NewLine; 
                newContent += $"\t\t\t\t\t\t\t\t\t\t\tELRARIOLogFileName = \"{safeLogFileName}\")]" + Environment.NewLine;
            }
            else
            {
                newContent += $@"," + Environment.NewLine;
                newContent += $"\t\t\t\t\t\t\t\t\t\t\tELRARIOLogFileName = \"{EscapeLiteral(data.RollingFileName)}\")]" + Environment.NewLine;
            }

            return newContent;
        }

        /// <summary>
        /// Escapes backslashes and quotes, so a value such as a Windows path reads the same inside a
        /// generated string literal.
        /// </summary>
        internal static string EscapeLiteral(string value)
        {
            // Backslashes must be doubled first. If quotes were escaped first, the backslash added
            // before each quote would be doubled again. For example, C:\a"b becomes C:\\a\"b.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        internal static string GenerateSynchronizationAttributes(ELRARIOFile.Data.Common.SynchronizationData data)
        {
            // Only a value equal to true selects Native. Any other value gives Managed.
            if(data.IsNative == true)
            {
                return "\t\t[ELRARIO.Attributes.Common.ELRARIOLock(ELRARIOLockKind = ELRARIO.Attributes.Common.ELRARIOLockType.Native)]" + Environment.NewLine;
            }
            else
            {
                return "\t\t[ELRARIO.Attributes.Common.ELRARIOLock(ELRARIOLockKind = ELRARIO.Attributes.Common.ELRARIOLockType.Managed)]" + Environment.NewLine;
            }
        }

        internal static string GenerateServiceClassAttributes(ELRARIOFile.Data.Common.ServiceData data)
        {
            string newContent = String.Empty;

            // Values not marked as properties become named attribute arguments. Each ends with ",
            // " so the caller can append further arguments. The result is empty when neither value
            // applies.
            if(data.ServiceName != null && data.ServiceName.IsProperty == false)
            {
                newContent += $@"ELRARIOServiceName = ""{data.ServiceName.Value}"", ";
            }

            if (data.ServiceURL != null && data.ServiceURL.IsProperty == false)
            {
                newContent += $@"ELRARIOUrl = ""{data.ServiceURL.Value}"", ";
            }

            return newContent;
        }

        internal static string GenerateServiceConstructor(ELRARIOFile.Data.Common.ServiceData data)
        {
            string newContent = String.Empty;

            // The condition matches GenerateServiceProperties, so the constructor assigns exactly
            // the ServiceName and URL properties that method declares. For example, a URL with
            // IsProperty true produces both the URL property and this.URL = "...".
            if (data.ServiceName != null && data.ServiceName.IsProperty == true)
            {
                newContent += $"\t\t\tthis.ServiceName = \"{data.ServiceName.Value}\";" + Environment.NewLine;
            }

            if (data.ServiceURL != null && data.ServiceURL.IsProperty == true)
            {
                newContent += $"\t\t\tthis.URL = \"{data.ServiceURL.Value}\";" + Environment.NewLine;
            }

            return newContent;
        }

        internal static string GenerateServiceProperties(ELRARIOFile.Data.Common.ServiceData data)
        {
            string newContent = String.Empty;

            // Each declared property is followed by a blank line, which separates it from whatever
            // comes next.
            if (data.ServiceName != null && data.ServiceName.IsProperty == true)
            {
                newContent += "\t\t[ELRARIO.Attributes.Common.ELRARIOService]" + Environment.NewLine;
                newContent += "\t\tpublic string ServiceName { get; set; }" + Environment.NewLine;
                newContent += Environment.NewLine;
            }

            if (data.ServiceURL != null && data.ServiceURL.IsProperty == true)
            {
                newContent += "\t\t[ELRARIO.Attributes.Common.ELRARIOUrl]"+ Environment.NewLine;
                newContent += "\t\tpublic string URL { get; set; }" + Environment.NewLine;
                newContent += Environment.NewLine;
            }

            return newContent;
        }

        internal static string GenerateMessageProperties(ELRARIOFile.Data.Common.MessageData data)
        {
            var propertyList = data.Data;
            string newContent = String.Empty;

            // The list is walked twice: once for plain fields (IsProperty false), then again for
            // auto-properties. This groups the output by kind whatever the input order. For
            // example, a list of property A then field B emits B first, then A. Every member is
            // preceded by a blank line.
            foreach(var item in propertyList)
            {
                if (item.IsProperty == false)
                {
                    newContent += Environment.NewLine;
                    newContent += $"\t\t[ELRARIO.Attributes.Data.ELRARIOProperty(ELRARIOPropertyName = \"{item.PropertyName}\")]" + Environment.NewLine;
                    newContent += $"\t\tpublic {item.DataType} {item.DataName};" + Environment.NewLine;
                }
            }

            foreach (var item in propertyList)
            {
                if (item.IsProperty == true)
                {
                    newContent += Environment.NewLine;
                    newContent += $"\t\t[ELRARIO.Attributes.Data.ELRARIOProperty(ELRARIOPropertyName = \"{item.PropertyName}\")]" + Environment.NewLine;
                    // The doubled braces in the interpolated string produce literal { get; set; }
                    // in the generated code.
                    newContent += $"\t\tpublic {item.DataType} {item.DataName} {{ get; set; }}" + Environment.NewLine;
                }
            }

            return newContent;
        }
    }
}
