/*
 * Finds the members of an object that carry the framework's marker attributes and reads their
 * string values. It then resolves each setting (service name, URL, event topic, keys, credentials)
 * from either such a member or a value set on a class or event attribute. The three narrower
 * ReflectFieldsAndProperties overloads forward to the full one and drop the outputs they don't
 * expose. Each Validate method takes those outputs and logs a fatal message, then throws
 * ELRARIOValidateException, when both sources are set or, except for the event topic, when neither
 * is. Key and credential checks return an empty string unless the mode needs them.
 */
using System;
using System.Reflection;
using ELRARIO.Attributes.Common;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Attributes.Internal;
using ELRARIO.Attributes.SOA;
using ELRARIO.Exceptions;
using ELRARIO.Internal.Logging;

namespace ELRARIO.Internal.Validation.Common
{
    /// <summary>
    /// Holds no state besides the logger, so one instance can scan and validate any number of
    /// types.
    /// </summary>
    internal class FieldsAndPropertiesValidator
    {
		/// <summary>
		/// Logger singleton.
		/// </summary>
		Logger logger;
		
		/// <summary>
		/// Every validation failure writes a fatal entry to this logger before throwing.
		/// </summary>
		internal FieldsAndPropertiesValidator(Logger log)
		{
			logger = log;
		}
		
		#region Reflection
		
		/// <summary>
		/// Overload exposing service, URL and topic. The other outputs of the full scan are thrown
		/// away, yet a duplicated key or credential marker still throws here.
		/// </summary>
		internal void ReflectFieldsAndProperties(
			object obj, 
			Type type, 
			out ELRARIOService service, 
			out ELRARIOUrl url,
			out ELRARIOEventTopic topic,
			out string serviceValue,
			out string urlValue,
			out string topicValue)
		{		
			ELRARIOClientEncryptKey encryptKey = null;
			ELRARIOClientUsername username = null;
			ELRARIOClientPassword password = null;
			ELRARIOServerDecriptKey decryptKey = null;
			string encryptKeyValue = string.Empty;
			string usernameValue = string.Empty;
			string passwordValue = string.Empty;
			string decryptKeyValue = string.Empty;
			
			ReflectFieldsAndProperties(obj, type, out service, out url, out topic, out encryptKey, out username, out password, out decryptKey, out serviceValue, out urlValue, out topicValue, out encryptKeyValue, out usernameValue, out passwordValue, out decryptKeyValue);
		}
		
		/// <summary>
		/// Overload exposing service, URL and the decrypt key; topic, encrypt key and credential
		/// outputs are discarded after the full scan.
		/// </summary>
		internal void ReflectFieldsAndProperties(
			object obj, 
			Type type, 
			out ELRARIOService service, 
			out ELRARIOUrl url,
			out ELRARIOServerDecriptKey decryptKey,
			out string serviceValue,
			out string urlValue,
			out string decryptKeyValue)
		{		
			ELRARIOEventTopic topic = null;
			ELRARIOClientEncryptKey encryptKey = null;
			ELRARIOClientUsername username = null;
			ELRARIOClientPassword password = null;
			string topicValue = string.Empty;
			string encryptKeyValue = string.Empty;
			string usernameValue = string.Empty;
			string passwordValue = string.Empty;
			
			ReflectFieldsAndProperties(obj, type, out service, out url, out topic, out encryptKey, out username, out password, out decryptKey, out serviceValue, out urlValue, out topicValue, out encryptKeyValue, out usernameValue, out passwordValue, out decryptKeyValue);
		}

		/// <summary>
		/// Overload exposing service, URL, encrypt key, username and password; topic and decrypt
		/// key are discarded after the full scan.
		/// </summary>
		internal void ReflectFieldsAndProperties(
			object obj, 
			Type type, 
			out ELRARIOService service, 
			out ELRARIOUrl url,
			out ELRARIOClientEncryptKey encryptKey,
			out ELRARIOClientUsername username,
			out ELRARIOClientPassword password,
			out string serviceValue,
			out string urlValue,
			out string encryptKeyValue,
			out string usernameValue,
			out string passwordValue)
		{		
			ELRARIOEventTopic topic = null;
			ELRARIOServerDecriptKey decryptKey = null;
			string topicValue = string.Empty;
			string decryptKeyValue = string.Empty;
			
			ReflectFieldsAndProperties(obj, type, out service, out url, out topic, out encryptKey, out username, out password, out decryptKey, out serviceValue, out urlValue, out topicValue, out encryptKeyValue, out usernameValue, out passwordValue, out decryptKeyValue);
		}
		
		/// <summary>
		/// Scans public properties, then public fields, of type and reads each marked member's
		/// value from obj. Properties and fields share the same outputs, so a marker may appear on
		/// only one member in total; a second occurrence logs and throws ELRARIOValidateException.
		/// Members carrying none of the seven markers are ignored.
		/// </summary>
		internal void ReflectFieldsAndProperties(
			object obj, 
			Type type, 
			out ELRARIOService service, 
			out ELRARIOUrl url,
			out ELRARIOEventTopic topic,
			out ELRARIOClientEncryptKey encryptKey,
			out ELRARIOClientUsername username,
			out ELRARIOClientPassword password,
			out ELRARIOServerDecriptKey decryptKey,
			out string serviceValue,
			out string urlValue,
			out string topicValue,
			out string encryptKeyValue,
			out string usernameValue,
			out string passwordValue,
			out string decryptKeyValue)
		{		
			// Everything starts as null or empty, which is how the Validate methods recognise a
			// setting that no member supplied.
			service = null;
			url = null;
			topic = null;
			encryptKey = null;
			username = null;
			password = null;
			decryptKey = null;		
			serviceValue = string.Empty;
			urlValue = string.Empty;
			topicValue = string.Empty;
			encryptKeyValue = string.Empty;
			usernameValue = string.Empty;
			passwordValue = string.Empty;
			decryptKeyValue = string.Empty;

			// GetProperties without binding flags returns only public properties, instance and
			// static; a marker on a non-public property is never seen.
			PropertyInfo[] pi = type.GetProperties();
			foreach (PropertyInfo p in pi)
			{
				Attribute[] attrs = Attribute.GetCustomAttributes(p);
				// Each attribute on the member is checked, so a property carrying two different
				// markers fills both outputs with its one value.
				foreach (Attribute attr in attrs)
				{
					if (attr is ELRARIOService)
					{
						// service is already set by an earlier member, so this is a second
						// ELRARIOService; the scan stops at the first duplicate it meets.
						if (service != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOService\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						service = (attr as ELRARIOService);
						// The value is cast to string; a property of another type throws
						// InvalidCastException here rather than ELRARIOValidateException, and a
						// null value is kept as null.
						serviceValue = (string)p.GetValue(obj, null);
					}
					else if (attr is ELRARIOUrl)
					{
						if (url != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOUrl\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						url = (attr as ELRARIOUrl);
						urlValue = (string)p.GetValue(obj, null);
					}
					else if (attr is ELRARIOEventTopic)
					{
						if (topic != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOEventTopic\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						topic = (attr as ELRARIOEventTopic);
						topicValue = (string)p.GetValue(obj, null);
					}
					else if (attr is ELRARIOClientEncryptKey)
					{
						if (encryptKey != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientEncryptKey\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						encryptKey = (attr as ELRARIOClientEncryptKey);
						encryptKeyValue = (string)p.GetValue(obj, null);
					}
					else if(attr is ELRARIOClientUsername)
					{
						if (username != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientUsername\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						username = (attr as ELRARIOClientUsername);
						usernameValue = (string)p.GetValue(obj, null);
					}
					else if (attr is ELRARIOClientPassword)
					{
						if (password != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientPassword\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						password = (attr as ELRARIOClientPassword);
						passwordValue = (string)p.GetValue(obj, null);
					}
					else if (attr is ELRARIOServerDecriptKey)
					{
						if (decryptKey != null)
						{
							string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerDecriptKey\" attribute.";
								
							this.logger.Get().Fatal(message);
							throw new ELRARIOValidateException(message);
						}
							
						decryptKey = (attr as ELRARIOServerDecriptKey);
						// This is the last marker tested; attributes of any other type fall
						// through every branch.
						decryptKeyValue = (string)p.GetValue(obj, null);
					}
				}
			}
			
			{
				// Only public fields are returned, as with properties.
				FieldInfo[] fi = type.GetFields();
				foreach (FieldInfo f in fi)
				{
					Attribute[] attrs = Attribute.GetCustomAttributes(f);
					foreach (Attribute attr in attrs)
					{
						// Field markers are matched in the same order and with the same duplicate
						// rule as property markers.
						if (attr is ELRARIOService)
						{
							if (service != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOService\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}																	
							
							service = (attr as ELRARIOService);
							// The same string cast applies to field values.
							serviceValue = (string)f.GetValue(obj);
						}
						else if (attr is ELRARIOUrl)
						{
							if (url != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOUrl\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							url = (attr as ELRARIOUrl);
							urlValue = (string)f.GetValue(obj);
						}
						else if (attr is ELRARIOEventTopic)
						{
							if (topic != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOEventTopic\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							topic = (attr as ELRARIOEventTopic);
							topicValue = (string)f.GetValue(obj);
						}
						else if (attr is ELRARIOClientEncryptKey)
						{
							if (encryptKey != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientEncryptKey\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							encryptKey = (attr as ELRARIOClientEncryptKey);
							encryptKeyValue = (string)f.GetValue(obj);
						}
						else if(attr is ELRARIOClientUsername)
						{
							if (username != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientUsername\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							username = (attr as ELRARIOClientUsername);
							usernameValue = (string)f.GetValue(obj);
						}
						else if (attr is ELRARIOClientPassword)
						{
							if (password != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOClientPassword\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							password = (attr as ELRARIOClientPassword);
							passwordValue = (string)f.GetValue(obj);
						}
						else if (attr is ELRARIOServerDecriptKey)
						{
							if (decryptKey != null)
							{
								string message = "The class \"" + type.FullName + "\" have more then one \"ELRARIOServerDecriptKey\" attribute.";
									
								this.logger.Get().Fatal(message);
								throw new ELRARIOValidateException(message);
							}
							
							decryptKey = (attr as ELRARIOServerDecriptKey);
							decryptKeyValue = (string)f.GetValue(obj);
						}
					}
				}
			}	
		}

		#endregion

		#region Validation

		/// <summary>
		/// Validate if the service name is found.
		/// </summary>
		/// <param name="main">
		/// A <see cref="ELRARIOMain"/>
		/// </param>
		/// <param name="service">
		/// A <see cref="ELRARIOService"/>
		/// </param>
		/// <param name='serviceValue'>
		/// A <see cref="System.String"/>.
		/// service name value from the ELRARIOService attribute,
		/// </param>
		internal string ValidateServiceName(string fullName, ELRARIOMain main, ELRARIOService service, string serviceValue)
		{
			// The service name must come from exactly one source: the class attribute's
			// ELRARIOServiceName or a member marked ELRARIOService. Supplying both throws, even if
			// the member's value is empty.
			if (!string.IsNullOrEmpty(main.ELRARIOServiceName) && service != null)
			{
				string message = "The class \"" + fullName + "\" have \"ELRARIOService\" attribute and \"" + fullName + ".ELRARIOServiceName\" both defined.";
				
				this.logger.Get().Fatal(message);
				throw new ELRARIOValidateException(message);
			}

			// A marked member wins and must hold a non-empty value; null or "" throws.
			if (service != null)
			{
				if (string.IsNullOrEmpty(serviceValue))
				{
					string message = "The class \"" + fullName + "\" have \"ELRARIOService\" attribute defined but it's value is not set.";
				
					this.logger.Get().Fatal(message);
					throw new ELRARIOValidateException(message);
				}
				
				return serviceValue;
			}
			else
			{
				// With no marked member, the class attribute's ELRARIOServiceName is the only
				// source; for example a value of "Orders" is returned as is.
				if (string.IsNullOrEmpty(main.ELRARIOServiceName))
				{
					string message = "The class \"" + fullName + "\" have \"" + fullName + ".ELRARIOServiceName\" value not set nor \"ELRARIOService\" attribute defined.";
				
					this.logger.Get().Fatal(message);
					throw new ELRARIOValidateException(message);
				}
				
				return main.ELRARIOServiceName;
			}			
		}
		
		/// <summary>
		/// Validate if the URL is found.
		/// </summary>
		/// <param name="main">
		/// A <see cref="ELRARIOMain"/>
		/// </param>
		/// <param name="url">
		/// A <see cref="ELRARIOUrl"/>
		/// </param>
		/// <param name='urlValue'>
		/// A <see cref="System.String"/>.
		/// URL value from the ELRARIOUrl attribute,
		/// </param>
		internal string ValidateURL(string fullName, ELRARIOMain main, ELRARIOUrl url, string urlValue)
		{
			// Same rule as the service name: an ELRARIOUrl member conflicts with a set
			// main.ELRARIOUrl regardless of the member's value.
			if (!string.IsNullOrEmpty(main.ELRARIOUrl) && url != null)
			{
				string message = "The class \"" + fullName + "\" have \"ELRARIOUrl\" attribute and \"" + fullName + ".ELRARIOUrl\" both defined.";
				
				this.logger.Get().Fatal(message);
				throw new ELRARIOValidateException(message);
			}

			if (url != null)
			{
				if (string.IsNullOrEmpty(urlValue))
				{
					string message = "The class \"" + fullName + "\" have \"ELRARIOUrl\" attribute defined but it's value is not set.";
				
					this.logger.Get().Fatal(message);
					throw new ELRARIOValidateException(message);
				}
				
				return urlValue;
			}
			else
			{
				// Without a marked member, main.ELRARIOUrl is returned; empty or null means no URL
				// from either source and throws.
				if (string.IsNullOrEmpty(main.ELRARIOUrl))
				{
					string message = "The class \"" + fullName + "\" neither have \"" + fullName + ".ELRARIOUrl\" value set nor \"ELRARIOUrl\" attribute defined.";
				
					this.logger.Get().Fatal(message);
					throw new ELRARIOValidateException(message);
				}
				
				return main.ELRARIOUrl;
			}			
		}
		
		/// <summary>
		/// Validate if the event topic is found.
		/// </summary>
		/// <param name="elrarioEvent">
		/// A <see cref="ELRARIOEvent"/>
		/// </param>
		/// <param name="elrarioTopic">
		/// A <see cref="ELRARIOEventTopic"/>
		/// </param>
		/// <param name='eventTopic'>
		/// A <see cref="System.String"/>.
		/// topic name value from the ELRARIOEventTopic attribute,
		/// </param>
		internal string ValidateEventTopic(string fullName, ELRARIOEvent elrarioEvent, ELRARIOEventTopic elrarioTopic, EventInfo eventInfo, string eventTopic)
		{
			// Conflict check as for service and URL, but the second source is the event's own
			// ELRARIOEvent attribute rather than a class attribute.
			if (!string.IsNullOrEmpty(elrarioEvent.ELRARIOTopicName) && elrarioTopic != null)
			{
				string message = "The class \"" + fullName + "\" have \"ELRARIOEventTopic\" attribute and \"ELRARIOEvent.ELRARIOTopicName\" both defined.";
				
				this.logger.Get().Fatal(message);
				throw new ELRARIOValidateException(message);
			}

			// A marked topic member takes precedence and must hold a non-empty value.
			if (elrarioTopic != null)
			{
				if (string.IsNullOrEmpty(eventTopic))
				{
					string message = "The class \"" + fullName + "\" have \"ELRARIOEventTopic\" attribute defined but it's value is not set.";
				
					this.logger.Get().Fatal(message);
					throw new ELRARIOValidateException(message);
				}
				
				return eventTopic;
			}
			else
			{
				// Unlike the other settings, having neither source is allowed: the topic falls
				// back to the event's declared name, so an event named PriceChanged with no topic
				// set yields "PriceChanged".
				if (string.IsNullOrEmpty(elrarioEvent.ELRARIOTopicName))
				{
					return eventInfo.Name;
				}
				
				return elrarioEvent.ELRARIOTopicName;
			}			
		}
		
		#endregion
		
		#region Validate crypt realted attributes
        /// <summary>
        /// Only Secure and SecureAuthentication need a decryption key. In any other mode an empty
        /// string comes back without the inputs being examined, so a marked member or a set class
        /// value is neither used nor rejected.
        /// </summary>
        internal string ValidateDecryptKey(string fullName, ELRARIOServer server, ELRARIOServerDecriptKey decryptKey, string decryptKeyValue, ELRARIOModeType modeType)
        {
            if (modeType != ELRARIOModeType.Secure && modeType != ELRARIOModeType.SecureAuthentication)
            {
                return string.Empty;
            }

            // A member marked ELRARIOServerDecriptKey and a non-empty
            // server.ELRARIOServerDecryptKey cannot both be present.
            if (!string.IsNullOrEmpty(server.ELRARIOServerDecryptKey) && decryptKey != null)
            {
                string message = "The class \"" + fullName + "\" have \"ELRARIOServerDecriptKey\" attribute and \"" + fullName + ".ELRARIOServerDecriptKey\" both defined.";

                this.logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }

            // A marked member's value is used and must be non-empty; null or "" throws.
            if (decryptKey != null)
            {
                if (string.IsNullOrEmpty(decryptKeyValue))
                {
                    string message = "The class \"" + fullName + "\" have \"ELRARIOServerDecriptKey\" attribute defined but it's value is not set.";

                    this.logger.Get().Fatal(message);
                    throw new ELRARIOValidateException(message);
                }

                return decryptKeyValue;
            }
            else
            {
                // With no marked member, the server attribute's key is the only source; if it is
                // empty too, a secure mode has no key and validation fails.
                if (string.IsNullOrEmpty(server.ELRARIOServerDecryptKey))
                {
                    string message = "The class \"" + fullName + "\" neither have \"" + fullName + ".ELRARIOServerDecriptKey\" value set nor \"ELRARIOServerDecriptKey\" attribute defined.";

                    this.logger.Get().Fatal(message);
                    throw new ELRARIOValidateException(message);
                }

                return server.ELRARIOServerDecryptKey;
            }
        }

        /// <summary>
        /// Usernames are required in both authentication modes, NonSecureAuthentication included;
        /// every other mode falls to default and returns an empty string.
        /// </summary>
        internal string ValidateUsername(string fullName, ELRARIOClient client, ELRARIOClientUsername username, string usernameValue, ELRARIOModeType modeType)
        {
            switch (modeType)
            {
                default:
                    // default is listed first, but C# matches the case labels before it, so the
                    // two authentication modes never reach this branch.
                    return string.Empty;

                case ELRARIOModeType.NonSecureAuthentication:
                case ELRARIOModeType.SecureAuthentication:

                    // Both sources set is a conflict even when the member's value is empty.
                    if (!string.IsNullOrEmpty(client.ELRARIOClientUsername) && username != null)
                    {
                        string message = "The class \"" + fullName + "\" have \"ELRARIOClientUsername\" attribute and \"" + fullName + ".ELRARIOClientUsername\" both defined.";

                        this.logger.Get().Fatal(message);
                        throw new ELRARIOValidateException(message);
                    }

                    // A marked member's value wins and must be non-empty.
                    if (username != null)
                    {
                        if (string.IsNullOrEmpty(usernameValue))
                        {
                            string message = "The class \"" + fullName + "\" have \"ELRARIOClientUsername\" attribute defined but it's value is not set.";

                            this.logger.Get().Fatal(message);
                            throw new ELRARIOValidateException(message);
                        }

                        return usernameValue;
                    }
                    else
                    {
                        // Otherwise the client attribute's username must be set; for example,
                        // SecureAuthentication with neither source throws, while Secure with
                        // neither returns empty from the default branch.
                        if (string.IsNullOrEmpty(client.ELRARIOClientUsername))
                        {
                            string message = "The class \"" + fullName + "\" neither have \"" + fullName + ".ELRARIOClientUsername\" value set nor \"ELRARIOClientUsername\" attribute defined.";

                            this.logger.Get().Fatal(message);
                            throw new ELRARIOValidateException(message);
                        }

                        return client.ELRARIOClientUsername;
                    }
            }
        }

        /// <summary>
        /// Same mode rule and source resolution as ValidateUsername, applied to the password.
        /// </summary>
        internal string ValidatePassword(string fullName, ELRARIOClient client, ELRARIOClientPassword password, string passwordValue, ELRARIOModeType modeType)
        {
            switch (modeType)
            {
                default:
                    return string.Empty;

                case ELRARIOModeType.NonSecureAuthentication:
                case ELRARIOModeType.SecureAuthentication:

                    if (!string.IsNullOrEmpty(client.ELRARIOClientPassword) && password != null)
                    {
                        string message = "The class \"" + fullName + "\" have \"ELRARIOClientPassword\" attribute and \"" + fullName + ".ELRARIOClientPassword\" both defined.";

                        this.logger.Get().Fatal(message);
                        throw new ELRARIOValidateException(message);
                    }

                    // As with the username, a marked member's value is used if non-empty.
                    if (password != null)
                    {
                        if (string.IsNullOrEmpty(passwordValue))
                        {
                            string message = "The class \"" + fullName + "\" have \"ELRARIOClientPassword\" attribute defined but it's value is not set.";

                            this.logger.Get().Fatal(message);
                            throw new ELRARIOValidateException(message);
                        }

                        return passwordValue;
                    }
                    else
                    {
                        // No marked member and no client value leaves an authentication mode
                        // without a password, so this throws.
                        if (string.IsNullOrEmpty(client.ELRARIOClientPassword))
                        {
                            string message = "The class \"" + fullName + "\" neither have \"" + fullName + ".ELRARIOClientPassword\" value set nor \"ELRARIOClientPassword\" attribute defined.";

                            this.logger.Get().Fatal(message);
                            throw new ELRARIOValidateException(message);
                        }

                        return client.ELRARIOClientPassword;
                    }
            }
        }

        /// <summary>
        /// Same mode gate as ValidateDecryptKey, but the key comes from the client attribute or an
        /// ELRARIOClientEncryptKey member.
        /// </summary>
        internal string ValidateEncryptKey(string fullName, ELRARIOClient client, ELRARIOClientEncryptKey encryptKey, string encryptKeyValue, ELRARIOModeType modeType)
        {
            if (modeType != ELRARIOModeType.Secure && modeType != ELRARIOModeType.SecureAuthentication)
            {
                return string.Empty;
            }

            // A set client.ELRARIOClientEncryptKey plus any marked member is a conflict, whatever
            // the member holds.
            if (!string.IsNullOrEmpty(client.ELRARIOClientEncryptKey) && encryptKey != null)
            {
                string message = "The class \"" + fullName + "\" have \"ELRARIOServerDecriptKey\" attribute and \"" + fullName + ".ELRARIOServerDecriptKey\" both defined.";

                this.logger.Get().Fatal(message);
                throw new ELRARIOValidateException(message);
            }

            // A marked member's value is used and must be non-empty.
            if (encryptKey != null)
            {
                if (string.IsNullOrEmpty(encryptKeyValue))
                {
                    string message = "The class \"" + fullName + "\" have \"ELRARIOServerDecriptKey\" attribute defined but it's value is not set.";

                    this.logger.Get().Fatal(message);
                    throw new ELRARIOValidateException(message);
                }

                return encryptKeyValue;
            }
            else
            {
                // Without a marked member, an empty client key in a secure mode throws; otherwise
                // that key is returned.
                if (string.IsNullOrEmpty(client.ELRARIOClientEncryptKey))
                {
                    string message = "The class \"" + fullName + "\" neither have \"" + fullName + ".ELRARIOServerDecriptKey\" value set nor \"ELRARIOServerDecriptKey\" attribute defined.";

                    this.logger.Get().Fatal(message);
                    throw new ELRARIOValidateException(message);
                }

                return client.ELRARIOClientEncryptKey;
            }
        }
        #endregion
    }
}
