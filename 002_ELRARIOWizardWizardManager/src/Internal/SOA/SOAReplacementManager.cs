/*
 * Builds the code snippets that fill the placeholder tokens of an SOA consumer/provider template,
 * using the wizard's SOA settings. ReplaceSOAStrings adds one dictionary entry per token, each
 * produced by a private generator that combines output from CommonReplacementManager with
 * SOA-specific attribute and member text. The topic name is handled in one of two ways. If
 * TopicName.IsProperty is true, the event attribute carries no name, the constructor assigns the
 * value, and a TopicName property is declared. Otherwise, the name is written directly into the
 * event attribute.
 */
using System;
using System.Collections.Generic;

namespace ELRARIO.Wizard.WizardManager.Internal.SOA
{
    internal static class SOAReplacementManager
    {
        /// <summary>
        /// Dictionary.Add throws when a key already exists, so the caller's dictionary must not
        /// already hold any of these tokens, and this method can run only once per dictionary.
        /// </summary>
        internal static void ReplaceSOAStrings(Dictionary<string, string> replacementsDictionary, ELRARIOFile.Data.SOA.SOAData data)
        {
            // The consumer and provider main-function snippets are built the same way and differ
            // only in the log file name passed to the logging attributes.
            replacementsDictionary.Add("//$consumermainfuncattributes$", GenerateMainFunctionAttributes(data, "Consumer.log"));
            replacementsDictionary.Add("//$providermainfuncattributes$", GenerateMainFunctionAttributes(data, "Provider.log"));
            replacementsDictionary.Add("//$soaeventattributes$", GenerateEventAttributes(data));
            replacementsDictionary.Add("//$consumerclasstributes$", GenerateConsumerClassAttributes(data.DataService));
            replacementsDictionary.Add("//$providerclasstributes$", GenerateProviderClassAttributes(data.DataService));
            replacementsDictionary.Add("//$soaconstructor$", GenerateConstructor(data));
            replacementsDictionary.Add("//$soaproperties$", GenerateProperties(data));
            replacementsDictionary.Add("//$messageproperties$", Common.CommonReplacementManager.GenerateMessageProperties(data.DataMessage));
        }

        private static string GenerateMainFunctionAttributes(ELRARIOFile.Data.SOA.SOAData data, string safeLogFileName)
        {
            string loggingAttributes = Common.CommonReplacementManager.GenerateLoggingAttributes(data.DataLogging, safeLogFileName);
            string syncAttributes = Common.CommonReplacementManager.GenerateSynchronizationAttributes(data.DataSync);

            string soaConnectionAttribute = string.Empty;
            // The connection attribute is emitted only when the adapter or the timeouts differ
            // from the defaults. When both defaults are in use, this part stays empty and the
            // snippet is just the logging and synchronization text.
            if (!data.UseDefaultAdapter || !data.UseDefaultTimeOuts)
            {
                soaConnectionAttribute += "\t\t[ELRARIO.Attributes.SOA.ELRARIOConnection(";

                // Both intervals are gated by the same flag, so custom timeouts always produce the
                // reconnect and resubscription clauses together.
                soaConnectionAttribute += !data.UseDefaultTimeOuts ? "ELRARIOReconnectInterval = " + data.ReconnectionInterval + ", " : string.Empty;
                soaConnectionAttribute += !data.UseDefaultTimeOuts ? "ELRARIOResubscriptionInterval = " + data.ResubscriptionInterval + ", " : string.Empty;
                // The path is escaped for the string literal.
                soaConnectionAttribute += !data.UseDefaultAdapter ? "ELRARIOFeedAdapterPath = \"" + Common.CommonReplacementManager.EscapeLiteral(data.PathAdapter) + "\", " : string.Empty;
                // Every clause above ends with ", ", and the condition guarantees at least one was
                // added, so dropping the last two characters removes only the trailing separator.
                // Example: with custom timeouts only, the result is "ELRARIOReconnectInterval = 5,
                // ELRARIOResubscriptionInterval = 10".
                soaConnectionAttribute = soaConnectionAttribute.Remove(soaConnectionAttribute.Length - 2);

                soaConnectionAttribute += ")]";
            }

            // The parts are concatenated in a fixed order: logging, then synchronization, then the
            // optional connection attribute.
            return loggingAttributes + syncAttributes + soaConnectionAttribute;
        }

        private static string GenerateEventAttributes(ELRARIOFile.Data.SOA.SOAData data)
        {
            // When the topic is a property, the attribute is left bare because GenerateConstructor
            // and GenerateProperties supply the name at runtime instead.
            if (data.TopicName.IsProperty)
            {
                return "[ELRARIO.Attributes.SOA.ELRARIOEvent]";
            }
            else
            {
                return "[ELRARIO.Attributes.SOA.ELRARIOEvent(ELRARIOTopicName = \"" + data.TopicName.Value + "\")]";
            }
        }

        private static string GenerateConsumerClassAttributes(ELRARIOFile.Data.Common.ServiceData data)
        {
            string serviceClassAttributes = Common.CommonReplacementManager.GenerateServiceClassAttributes(data);

            if (string.IsNullOrEmpty(serviceClassAttributes))
            {
                return "[ELRARIO.Attributes.SOA.ELRARIOConsumer]";
            }
            else //Has custom attributes
            {
                string serviceAttribute = "[ELRARIO.Attributes.SOA.ELRARIOConsumer(";

                // This drops the final two characters of the common service arguments before
                // closing the parenthesis. It is the same trailing-separator trim used for the
                // connection attribute.
                serviceAttribute += serviceClassAttributes.Remove(serviceClassAttributes.Length - 2);

                serviceAttribute += ")]";

                return serviceAttribute;
            }
        }

        private static string GenerateProviderClassAttributes(ELRARIOFile.Data.Common.ServiceData data)
        {
            string serviceClassAttributes = Common.CommonReplacementManager.GenerateServiceClassAttributes(data);

            if (string.IsNullOrEmpty(serviceClassAttributes))
            {
                return "[ELRARIO.Attributes.SOA.ELRARIOProvider]";
            }
            else //Has custom attributes
            {
                string serviceAttribute = "[ELRARIO.Attributes.SOA.ELRARIOProvider(";

                // This uses the same trim as the consumer branch. The two methods differ only in
                // the attribute name.
                serviceAttribute += serviceClassAttributes.Remove(serviceClassAttributes.Length - 2);

                serviceAttribute += ")]";

                return serviceAttribute;
            }
        }

        private static string GenerateConstructor(ELRARIOFile.Data.SOA.SOAData data)
        {
            string serviceConstructor = Common.CommonReplacementManager.GenerateServiceConstructor(data.DataService);

            // The topic assignment goes after the common constructor lines, so it runs after any
            // service setup they contain.
            if (data?.TopicName != null && data.TopicName.IsProperty)
            {
                serviceConstructor += "\t\t\tthis.TopicName = \"" + data.TopicName.Value + "\";" + Environment.NewLine;
            }

            // An empty result lets the placeholder vanish without leaving a stray blank line in
            // the template.
            if (string.IsNullOrEmpty(serviceConstructor))
            {
                return string.Empty;
            }
            else
            {
                // The leading newline separates the generated lines from the template text that
                // precedes the placeholder.
                return Environment.NewLine + serviceConstructor;
            }
        }

        private static string GenerateProperties(ELRARIOFile.Data.SOA.SOAData data)
        {
            string serviceProperties = Common.CommonReplacementManager.GenerateServiceProperties(data.DataService);

            // This is the same condition used in GenerateConstructor, so the TopicName property
            // and its assignment are always generated together.
            if (data?.TopicName != null && data.TopicName.IsProperty)
            {
                serviceProperties += "\t\t[ELRARIO.Attributes.SOA.ELRARIOEventTopic]" + Environment.NewLine;
                serviceProperties += "\t\tpublic string TopicName { get; set; }" + Environment.NewLine;
                serviceProperties += Environment.NewLine;
            }

            if (string.IsNullOrEmpty(serviceProperties))
            {
                return String.Empty;
            }
            else
            {
                return Environment.NewLine + serviceProperties;
            }
        }
    }
}
