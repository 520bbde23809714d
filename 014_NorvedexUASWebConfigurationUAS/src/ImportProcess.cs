/*
 * Turns the JSON text of an authentication settings file into a UasSetting model. Import
 * deserializes the text into Authentication2, then copies its values into the model section by
 * section: the front server and topology, an optional data component parsed out of a connection
 * string, the signing certificate, and the SAML2, OpenID, Windows and Jalririo providers. The SSP
 * URL and security key are not read from the JSON; they come from the constructor, so the
 * parameterless constructor leaves both null in the result. ImportOpenIdParameters maps the
 * Microsoft, Salesforce and Google providers the same way.
 */
using System;
using System.Configuration;
using System.Data.Common;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Newtonsoft.Json;
using General = Norvedex.UAS.Web.Configuration.Abstractions.Models.General;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    /// <summary>
    /// Keeps the SSP URL and security key given at construction and stamps them into every model
    /// that Import builds.
    /// </summary>
    public class ImportProcess : IImportProcess
    {
        private readonly string sspUrl;
        private readonly string securityKey;

        public ImportProcess()
        {
        }

        public ImportProcess(string sspUrl, string securityKey)
        {
            this.sspUrl = sspUrl;
            this.securityKey = securityKey;
        }

        /// <summary>
        /// configFile is the JSON content itself, not a path, since it goes straight to
        /// JsonConvert.DeserializeObject. The method returns null only when that text can't be
        /// deserialized. Exceptions raised after that point are not caught and reach the caller; a
        /// TimeSpan.Parse failure on a bad duration is one example.
        /// </summary>
        public UasSetting Import(string configFile)
        {
            // read file .json UAS                
            Authentication2 textParameter;
            try
            {
                textParameter = JsonConvert.DeserializeObject<Authentication2>(configFile);
            }
            catch (Exception ex)
            {
                // Callers must treat a null result as a failed import, because the exception is
                // not passed on.
                return null;
            }

            // JalririoVersion comes from the application settings, and ToString throws when that key
            // is absent.
            var uasSetting = new UasSetting
                             {
                                 General = new General
                                           {
                                               JalririoVersion = ConfigurationManager.AppSettings["JalririoVersion"].ToString(),
                                               Frontserver = new FrontServer
                                                             {
                                                                 FrontUrl = textParameter.PublicOrigin ?? "",
                                                                 SspUrl = sspUrl,
                                                                 SecurityKey = securityKey
                                                             }
                                           }
                             };

            // UseHttps is set only when a public origin is present. With an empty one it keeps the
            // model's default.
            if (!string.IsNullOrEmpty(uasSetting.General.Frontserver.FrontUrl))
            {
                uasSetting.General.Frontserver.UseHttps = uasSetting.General.Frontserver.FrontUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase);
            }

            // Topology follows from whether the file holds a data component connection string.
            // Null or empty gives Standalone and any other text gives Cluster. Only Cluster gets a
            // DataComponent below.
            uasSetting.General.Topology = string.IsNullOrEmpty(textParameter.DataComponentParameters) ? "Standalone" : "Cluster";

            // dataComponent
            if (uasSetting.General.Topology == "Cluster")
            {
                // DataComponent is created even when none of the keys below match, so Cluster
                // always carries a non-null DataComponent. That in turn makes UasPublisher write
                // the SqlServer data component type and a connection string.
                uasSetting.General.DataComponent = new Abstractions.Models.DataComponent();
                if (textParameter.DataComponentParameters != null)
                {
                    // DbConnectionStringBuilder splits the string into key/value pairs and matches
                    // keys case-insensitively, so "server=" and "Server=" both hit the lookups
                    // below. Example: "Data Source=db1;Initial Catalog=uas;User Id=app" with a pwd
                    // entry yields Server db1, Database uas and UserId app, with the password
                    // taken from pwd.
                    var builder = new DbConnectionStringBuilder {ConnectionString = textParameter.DataComponentParameters};

                    // Server wins over Data Source when both are present. With neither, Server
                    // stays unset.
                    if (builder.TryGetValue("Server", out object server))
                    {
                        uasSetting.General.DataComponent.Server = server.ToString();
                    }
                    else
                    {
                        if (builder.TryGetValue("Data Source", out object dataSource))
                        {
                            uasSetting.General.DataComponent.Server = dataSource.ToString();
                        }
                    }

                    // The database name has the same precedence: Database first, then Initial
                    // Catalog.
                    if (builder.TryGetValue("Database", out object database))
                    {
                        uasSetting.General.DataComponent.Database = database.ToString();
                    }
                    else
                    {
                        if (builder.TryGetValue("Initial Catalog", out object initialCatalog))
                        {
                            uasSetting.General.DataComponent.Database = initialCatalog.ToString();
                        }
                    }

                    // Only the key User Id, in any case, fills UserId.
                    if (builder.TryGetValue("User Id", out object userId))
                    {
                         uasSetting.General.DataComponent.UserId = userId.ToString();
                    }
                   

                    // Password is looked up first, then pwd.
                    if (builder.TryGetValue("Password", out object password))
                    {
                        uasSetting.General.DataComponent.Password = password.ToString();
                    }
                    else
                    {
                        if (builder.TryGetValue("pwd", out object pwd))
                        {
                            uasSetting.General.DataComponent.Password = pwd.ToString();
                        }
                    }
                }
            }

            // Signing certificate of UAS
            uasSetting.General.SigningCertificate = new Abstractions.Models.SigningCertificate
                                                    {
                                                        CertificateName = textParameter.SigningCertificate.Name,
                                                        CertificatePassword = textParameter.SigningCertificate.Password
                                                    };

            // The two durations go through TimeSpan.Parse, so they must be in a form it accepts,
            // such as "01:00:00" or "1.02:00:00". UasPublisher writes them back with the "c"
            // format, which TimeSpan.Parse reads, so a value survives the round trip unchanged.
            // The organization Name reuses DisplayName, and Language is fixed to "en".
            uasSetting.Provider = new Abstractions.Models.Provider
                                  {
                                      //Saml2
                                      Saml2 = new Abstractions.Models.Saml2
                                              {
                                                  IsEnabled = textParameter.Provider.Saml2.Enabled,
                                                  Caption = textParameter.Provider.Saml2.Caption,
                                                  EntityId = textParameter.Provider.Saml2.EntityId,
                                                  MetadataLocation = textParameter.Provider.Saml2.MetadaLocation,
                                                  ContactPerson = new Abstractions.Models.ContactPerson
                                                                  {
                                                                      ContactEmail = textParameter.Provider.Saml2.ContactPerson.Email ?? "",
                                                                      ContactType = textParameter.Provider.Saml2.ContactPerson.Type
                                                                  },
                                                  MetadataCacheDuration = TimeSpan.Parse(textParameter.Provider.Saml2.MetadataCacheDuration),
                                                  SignOnUrl = textParameter.Provider.Saml2.SignOnUrl,
                                                  ValidDuration = TimeSpan.Parse(textParameter.Provider.Saml2.ValidDuration),
                                                  WantAssertionSigned = textParameter.Provider.Saml2.WantAssertionsSigned,
                                                  SigningCertificate = new Abstractions.Models.SigningCertificate
                                                                       {
                                                                           CertificateName = textParameter.Provider.Saml2.CertificateName,
                                                                           CertificatePassword = textParameter.Provider.Saml2.CertificatePassword
                                                                       },
                                                  Organization = new Abstractions.Models.Organization
                                                                 {
                                                                     DisplayName = textParameter.Provider.Saml2.Organization.DisplayName,
                                                                     Language = "en",
                                                                     Name = textParameter.Provider.Saml2.Organization.DisplayName,
                                                                     Url = textParameter.Provider.Saml2.Organization.Url
                                                                 }
                                              },

                                      //openIdProvider Microsoft
                                      Microsoft = ImportOpenIdParameters(textParameter.Provider.Microsoft),

                                      //openIdProvider Salesforce
                                      SalesForce = ImportOpenIdParameters(textParameter.Provider.Salesforce),

                                      //openIdProvider Google
                                      Google = ImportOpenIdParameters(textParameter.Provider.Google),

                                      //Windows
                                      Windows = new Abstractions.Models.Windows
                                                {
                                                    Caption = textParameter.Provider.Windows.Caption,
                                                    IsEnabled = textParameter.Provider.Windows.Enabled
                                                },

                                      // Jalririo
                                      Jalririo = new Abstractions.Models.Jalririo
                                              {
                                                  IsEnabled = textParameter.Provider.Jalririo.Enabled
                                              }
                                  }; 

            return uasSetting;
        }

        /// <summary>
        /// Copies the caption, client id, secret and enabled flag. The callback path is not carried
        /// over, because UasPublisher sets a fixed one per provider when writing.
        /// </summary>
        private static OAuth2Provider ImportOpenIdParameters(OpenIdSetting provider)
        {
            return new OAuth2Provider
                   {
                       Caption = provider.Caption,
                       ClientId = provider.ClientId,
                       ClientSecret = provider.ClientSecret,
                       IsEnabled = provider.Enabled
                   };
        }
    }
}
