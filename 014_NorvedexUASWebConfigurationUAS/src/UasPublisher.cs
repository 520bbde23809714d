/*
 * Builds the full configuration for the web services and the authentication server from a
 * UasSetting and writes it to disk. Execute fills a RootObject in one pass. The WebServices block
 * has fixed values. The Authentication2 block has fixed clients, scopes and defaults, and takes
 * its providers, CORS origins, certificate, data component and front-end URLs from the model. For
 * PublishVersion.V770 the object is written as JSON. For any other version it becomes INI-style
 * key=value lines, and a separate publish setting file decides which keys appear; SerializeNode
 * reads that file through _publishSettingFile, which Execute sets first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Norvedex.UAS.Web.Configuration.Abstractions;
using Norvedex.UAS.Web.Configuration.Abstractions.Interfaces;
using Norvedex.UAS.Web.Configuration.Abstractions.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using File = System.IO.File;
using CorsItem = Norvedex.UAS.Web.Configuration.Abstractions.Models.CorsItem;

namespace Norvedex.UAS.Web.Configuration.UAS
{
    /// <summary>
    /// Apart from _publishSettingFile, no state is kept between calls.
    /// </summary>
    public class UasPublisher : IPublisherProcess
    {
        /// <summary>
        /// Each Execute call overwrites this field, so the INI output always uses the settings file
        /// passed to the latest call.
        /// </summary>
        private string _publishSettingFile;

        /// <summary>
        /// file is the target path, and publishSettingFile is consulted only for versions other
        /// than V770. The result reports success with file's full path. IO exceptions from deleting
        /// or writing are not caught and reach the caller.
        /// </summary>
        public TaskResult Execute(UasSetting uasSetting, PublishVersion version, string publishSettingFile, string file)
        {
            _publishSettingFile = publishSettingFile;

            var webService = new WebServices
                             {
                                 Swagger = new Swagger
                                           {
                                               IsEnabled = true,
                                               Version = "v1"
                                           },
                                 Cache = new Cache {Type = "Norvedex.WebServiceFactory.Providers.Cache.CacheProvider"},
                                 Serializer = new Serializer
                                              {
                                                  ContractResolver = "Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver",
                                                  DateTimeZoneHandling = 1,
                                                  Formatting = 1
                                              },
                                 Logger = new Logger
                                          {
                                              Level = 5,
                                              Type = "Norvedex.WebServiceFactory.Providers.Logging.Log4NetLoggingProvider"
                                          },
                                 Performance = new Performance
                                               {
                                                   Level = 5,
                                                   Type = "Norvedex.WebServiceFactory.Providers.Performance.Log4NetEventListenerProvider"
                                               },
                                 Authentication = new Authentication
                                                  {
                                                      AllowedAnonymousUrl = "/swagger;api/test/echo",
                                                      AuthenticationServerUrl = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/uas",
                                                      ClientId = "jalririo",
                                                      ClientSecret = "secret"
                                                  }
                             };

            // FrontUrl must be non-null from here on, because several values call TrimEnd on it.
            var textParameter = new Authentication2();

            textParameter.Client = new Client
                                   {
                                       Jalririo = new Jalririo
                                               {
                                                   ClientId = "jalririo",
                                                   ClientName = @"Client Jalririo Machine à machine",
                                                   ClientSecret = "secret",
                                                   Enabled = true,
                                                   Flow = 1,
                                                   Scopes = "read;write;offline_access"
                                               },
                                       Dtpx = new Dtpx
                                              {
                                                  ClientId = "DTPX",
                                                  ClientName = "Jalririo Web Access",
                                                  Scopes = "openid;profile;roles;email;address;jalririo",
                                                  Flow = 1,
                                                  ClientSecret = "secret",
                                                  RedirectUris = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo/uaslogin.ashx;" + uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo2/uaslogin.ashx",
                                                  AllowedRedirectUris = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo/uaslogin.ashx;" + uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo2/uaslogin.ashx",
                                                  PostLogoutRedirectUris = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo/default.aspx"
                                              },
                                       JalririoMobile = new JalririoMobile
                                                     {
                                                         Enabled = true,
                                                         ClientId = @"JalririoMobile",
                                                         ClientName = @"Jalririo Mobile",
                                                         Scopes = @"read;write;offline_access",
                                                         Flow = 0,
                                                         ClientSecret = "secret",
                                                         RedirectUris = ""
                                                     },
                                       JalririoApi = new JalririoApi
                                                  {
                                                      Enabled = true,
                                                      ClientId = @"JalririoAPI",
                                                      ClientName = @"Jalririo WebServices",
                                                      Scopes = @"read;write;offline_access;openid",
                                                      ClientSecret = "secret",
                                                      Flow = 4
                                                  },
                                       JalririoWindows = new JalririoWindows
                                                      {
                                                          Enable = true,
                                                          ClientId = @"JalririoWindows",
                                                          ClientName = @"Client Windows Authentication service",
                                                          ClientSecret = "secret",
                                                          Flow = 5
                                                      },
                                   };
            // CAS and WS-Federation are always written disabled. Only SAML2, Jalririo, Microsoft,
            // Salesforce, Windows and Google carry model values.
            textParameter.Provider = new Provider
                                     {
                                         Saml2 = new Saml2
                                                 {
                                                     Enabled = uasSetting.Provider.Saml2.IsEnabled,
                                                     Caption = uasSetting.Provider.Saml2.Caption,
                                                     AuthenticateRequestSigningBehavior = "Never",
                                                     AllowUnsolicitedAuthnResponse = 1,
                                                     MetadataCacheDuration = uasSetting.Provider.Saml2.MetadataCacheDuration.ToString("c"),
                                                     ValidDuration = uasSetting.Provider.Saml2.ValidDuration.ToString("c"),
                                                     ReturnUrl = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/jalririo",
                                                     ContactPerson = new ContactPerson
                                                                     {
                                                                         Type = uasSetting.Provider.Saml2.ContactPerson?.ContactType,
                                                                         Email = uasSetting.Provider.Saml2.ContactPerson?.ContactEmail ?? ""
                                                                     },
                                                     MetadaLocation = uasSetting.Provider.Saml2.MetadataLocation,
                                                     EntityId = uasSetting.Provider.Saml2.EntityId,
                                                     Organization = new Organization
                                                                    {
                                                                        Language = uasSetting.Provider.Saml2.Organization?.Language,
                                                                        DisplayName = uasSetting.Provider.Saml2.Organization?.DisplayName,
                                                                        Name = uasSetting.Provider.Saml2.Organization?.Name,
                                                                        Url = uasSetting.Provider.Saml2.Organization?.Url
                                                                    },
                                                     CertificatePassword = uasSetting.Provider.Saml2.SigningCertificate?.CertificatePassword,
                                                     CertificateName = uasSetting.Provider.Saml2.SigningCertificate?.CertificateName,
                                                     SignOnUrl = uasSetting.Provider.Saml2.SignOnUrl,
                                                     WantAssertionsSigned = uasSetting.Provider.Saml2.WantAssertionSigned
                                                 },
                                         Cas = new Cas
                                               {
                                                   Enabled = false,
                                                   Caption = "CAS",
                                                   ServerUrlBase = "",
                                                   CallbackPath = "signin-cas",
                                                   AuthenticationType = "CAS"
                                               },
                                         Jalririo = new Jalririo2
                                                 {
                                                     Enabled = uasSetting.Provider.Jalririo.IsEnabled
                                                 },
                                         WsFederation = new WsFederation
                                                        {
                                                            Enabled = false,
                                                            Caption = "WS Federation",
                                                            Wtrealm = "",
                                                            MetadaAddress = "",
                                                            AuthenticationType = "WSFederation",
                                                            CallbackPath = "signin-wsfederation"
                                                        },
                                         Microsoft = new OpenIdSetting
                                                     {
                                                         Enabled = uasSetting.Provider.Microsoft.IsEnabled,
                                                         ClientId = uasSetting.Provider.Microsoft.ClientId,
                                                         ClientSecret = uasSetting.Provider.Microsoft.ClientSecret,
                                                         Caption = uasSetting.Provider.Microsoft.Caption,
                                                         CallbackPath = "signin-microsoft"
                                                     },
                                         Salesforce = new OpenIdSetting
                                                      {
                                                          Enabled = uasSetting.Provider.SalesForce.IsEnabled,
                                                          Caption = uasSetting.Provider.SalesForce.Caption,
                                                          ClientId = uasSetting.Provider.SalesForce.ClientId,
                                                          ClientSecret = uasSetting.Provider.SalesForce.ClientSecret,
                                                          CallbackPath = "signin-salesforce"
                                                      },
                                         Windows = new Windows
                                                   {
                                                       Enabled = uasSetting.Provider.Windows.IsEnabled,
                                                       Caption = uasSetting.Provider.Windows.Caption,
                                                       ServerUrl = uasSetting.General.Frontserver.FrontUrl + "/windowsauthenticationservice"
                                                   },
                                         Google = new OpenIdSetting
                                                  {
                                                      Enabled = uasSetting.Provider.Google.IsEnabled,
                                                      Caption = uasSetting.Provider.Google.Caption,
                                                      ClientId = uasSetting.Provider.Google.ClientId,
                                                      ClientSecret = uasSetting.Provider.Google.ClientSecret,
                                                      CallbackPath = "signin-google"
                                                  }
                                     };

            textParameter.Authentication = new Authentication3
                                           {
                                               InvalidSignInRedirectUrl = uasSetting.General.Frontserver.FrontUrl.TrimEnd('/') + "/Jalririo/Default.aspx"
                                           };

            // These five scope names appear in the clients' Scopes strings above.
            textParameter.Scope = new Scope
                                  {
                                      Write = new Write
                                              {
                                                  Name = "write",
                                                  Description = "Write rights",
                                                  DisplayName = "Write rights"
                                              },
                                      Read = new Read
                                             {
                                                 Name = "read",
                                                 Description = "Read wrights",
                                                 DisplayName = "Read rights"
                                             },
                                      OfflineAccess = new OfflineAccess
                                                      {
                                                          Name = "offline_access",
                                                          Description = "offline_access",
                                                          DisplayName = "offline_access"
                                                      },
                                      OpenId = new OpenId
                                               {
                                                   Name = "openid",
                                                   Description = "OpenId",
                                                   DisplayName = "OpenId"
                                               },
                                      Profile = new Profile
                                                {
                                                    Name = "profile",
                                                    Description = "Profile",
                                                    DisplayName = "Profile"
                                                }
                                  };

            // The remaining sections get fresh instances, so each one is serialized with its
            // type's default values.
            textParameter.Endpoint = new Endpoint();
            textParameter.Logging = new Logging();
            textParameter.Event = new Event();
            textParameter.Csp = new Csp();
            textParameter.Cookie = new Cookie();
            textParameter.Discovery = new Discovery();
            textParameter.InputLengthRestrictions = new InputLengthRestrictions();

            // Three origin lists are built while walking the CORS items, one per client kind.
            StringBuilder dtpxOriginUrl = new StringBuilder();
            StringBuilder windowsUrl = new StringBuilder();
            StringBuilder apiUrl = new StringBuilder();

            // With no CORS items, textParameter.Cors is not assigned here and all three origin
            // strings stay empty.
            if(uasSetting.Cors.CorsItems.Any())
            {
                // A fresh list replaces whatever Cors held, and items are added in the model's
                // order. When the list is serialized through CorsListConverter, that order becomes
                // the indexes 1, 2, 3.
                textParameter.Cors = new List<Cors>();
                // Client names are matched case-insensitively, and a null client matches nothing.
                // Items for any other client are dropped. An item can match only one branch,
                // because the three names differ.
                foreach (var cors in uasSetting.Cors.CorsItems)
                {
                    // Dtpx
                    if (cors.Client?.Equals("dtpx", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        dtpxOriginUrl.AppendFormat($";"+ cors.Url);
                        textParameter.Cors.Add(new Cors
                                               {
                                                   Client = "dtpx",
                                                   Url = cors.Url
                                               });
                    }

                    // Windows
                    if (cors.Client?.Equals("windows", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // Windows items feed windowsUrl and keep the client name windows.
                        windowsUrl.AppendFormat($";" + cors.Url);
                        textParameter.Cors.Add(new Cors
                                               {
                                                   Client = "windows",
                                                   Url = cors.Url
                                               });
                    }

                    // Api
                    if (cors.Client?.Equals("api", StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // Api items feed apiUrl, which later becomes the JalririoApi client's
                        // origins.
                        apiUrl.AppendFormat($";" + cors.Url);
                        // An api item is written into the Cors list under the client name
                        // hopexapi, not api.
                        textParameter.Cors.Add(new Cors
                                               {
                                                   Client = "hopexapi",
                                                   Url = cors.Url
                                               });
                    }
                }
            }

            if (uasSetting.Provider.Saml2.IsEnabled)
            {
                dtpxOriginUrl.Append(uasSetting.Provider.Saml2.MetadataLocation.Split('/')[0]);
            }

            // These strings become each client's allowed CORS origins as they stand, leading
            // semicolon included.
            textParameter.Client.Dtpx.AllowedCorsOrigins = dtpxOriginUrl.ToString();
            textParameter.Client.JalririoWindows.AllowedCorsOrigins = windowsUrl.ToString();
            textParameter.Client.JalririoApi.AllowedCorsOrigins = apiUrl.ToString();

            // site name
            textParameter.SiteName = "Unified Authentication service";

            // Https
            textParameter.RequireSsl = uasSetting.General.Frontserver.UseHttps;

            // Signing certificate
            textParameter.SigningCertificate = new SigningCertificate
                                               {
                                                   Name = uasSetting.General.SigningCertificate.CertificateName,
                                                   Password = uasSetting.General.SigningCertificate.CertificatePassword
                                               };

            // dataComponent
            textParameter.DataComponentType = uasSetting.General.DataComponent == null ? "Norvedex.UAS.DataComponent.InMemory.IdentityServerFactoryFabric" : "Norvedex.UAS.DataComponent.SqlServer.IdentityServerFactoryFabric";

            // construct connectionString of dataComponent
            textParameter.DataComponentParameters = (uasSetting.General.DataComponent != null) ? GetConnectionString(uasSetting.General.DataComponent) : "";

            // public origin
            textParameter.PublicOrigin = uasSetting.General.Frontserver.FrontUrl;

            // The security key and SSP URL pass through from the model, where ImportProcess filled
            // them from its constructor.
            textParameter.SecurityKey = uasSetting.General.Frontserver.SecurityKey;

            textParameter.SspUrl = uasSetting.General.Frontserver.SspUrl;

            // RootObject pairs the two blocks, and both output formats serialize this one object.
            var data = new RootObject {WebServices = webService, Authentication = textParameter};

            // An existing file at the target path is deleted before anything is written.
            var fileInfo = new FileInfo(file);
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }

            if (version == PublishVersion.V770)
            {
                // JsonConvert.SerializeObject runs with default settings here, so the JSON is
                // written on a single line.
                File.WriteAllText(fileInfo.FullName, JsonConvert.SerializeObject(data));
            }
            else
            {
                File.WriteAllText(Path.ChangeExtension(fileInfo.FullName, ".ini"), SerializeToJalririo785(data));
            }

            return new TaskResult {IsSuccess = true, Result = fileInfo.FullName};
        }

        /// <summary>
        /// Uses the Server, Database, User Id and Password keys, which are the first keys
        /// ImportProcess.Import looks for, so a published string reads back into the same
        /// DataComponent. Example: Server db1, Database uas and user app give
        /// "Server=db1;Database=uas;User Id=app;Password=" followed by the password and a
        /// semicolon. The trusted form leaves out the user and password.
        /// </summary>
        private string GetConnectionString(Abstractions.Models.DataComponent dataComponent)
        {
            if (dataComponent.TrustedConnection)
            {
                return $"Server={dataComponent.Server};Database={dataComponent.Database};Trusted_Connection=True;";
            }

            return $"Server={dataComponent.Server};Database={dataComponent.Database};User Id={dataComponent.UserId};Password={dataComponent.Password};";
        }

        /// <summary>
        /// The INI text starts with an [Authentication] section header, and every line after it
        /// comes from SerializeNode.
        /// </summary>
        private string SerializeToJalririo785(RootObject config)
        {
            var sb = new StringBuilder();
            sb.AppendLine("[Authentication]");
            SerializeNode(sb, config);
            return sb.ToString();
        }

        private void SerializeNode(StringBuilder sb, RootObject config)
        {
            // When _publishSettingFile is null or names no existing file, File.Exists returns
            // false and nothing follows the header.
            if (File.Exists(_publishSettingFile))
            {
                // The settings file is JSON such as
                // {"Fields":[{"key":"Authentication.SiteName"}]}. Each key is a JSONPath run
                // against the serialized RootObject, and the output follows the order of the keys.
                var fields = JsonConvert.DeserializeObject<PublishSettingFields>(File.ReadAllText(_publishSettingFile));

                // The object is converted once per call with the default serializer, so keys must
                // use the property names that serialization produces.
                var letsConvertAlternativeChildren = JObject.FromObject(config);
                foreach (var field in fields.Fields)
                {
                    var valueByPath = letsConvertAlternativeChildren.SelectToken(field.Key);
                    // An object or array selected by a key is expanded leaf by leaf through
                    // ParseChildren.
                    if (valueByPath.HasValues)
                    {
                        ParseChildren(valueByPath.Values<JToken>(), sb);
                    }
                    else
                    {
                        // A single value is written only when its string form is non-empty, so a
                        // null or empty string leaves no line at all.
                        if (!string.IsNullOrEmpty(valueByPath.Value<string>()))
                        {
                            // Example: a token at Authentication.RequireSsl that holds true is
                            // written as "RequireSsl=1".
                            sb.AppendLine(GetPath(valueByPath.Path) + "=" + GetValue(valueByPath.Value<string>()));
                        }
                    }
                }
            }
        }

        private static string GetPath(string path)
        {
            // Replace removes every occurrence of "Authentication." in the path, and paths under
            // WebServices keep their full form. Example: "Authentication.Provider.Saml2.Caption"
            // becomes "Provider.Saml2.Caption".
            return path.Replace("Authentication.", "");
        }

        private static string GetValue(string value)
        {
            // Booleans reach here as the strings "True" and "False" from Value<string>, and are
            // written as 1 and 0. Any other text, including a lowercase "true", passes through
            // unchanged.
            if (value == Boolean.FalseString)
            {
                return "0";
            }

            if (value == Boolean.TrueString)
            {
                return "1";
            }

            return value;
        }

        /// <summary>
        /// Walks the selected tokens depth first and writes each leaf as path=value, so nested
        /// objects flatten into dotted paths. Unlike SerializeNode, this method still writes empty
        /// or null leaves, as the path and an equals sign with nothing after it.
        /// </summary>
        private static void ParseChildren(IEnumerable<JToken> values, StringBuilder sb)
        {
            foreach (var valueChildren in values)
            {
                // A child whose path contains .Enabled and holds false ends this call. Nothing
                // after it in the same list is written, but lines already written stay, and an
                // outer call continues with its own next sibling. An Enabled value of true is
                // written like any other leaf.
                if (valueChildren.Path.Contains(".Enabled"))
                {
                    var isEnabled = (bool) valueChildren.ToObject(typeof(bool));

                    if (!isEnabled)
                    {
                        return;
                    }
                }

                // Tokens with content recurse, and only values without children are written.
                if (valueChildren.HasValues)
                {
                    ParseChildren(valueChildren.Values(), sb);
                }
                else
                {
                    // The key in the line is the leaf's dotted path from the root of RootObject,
                    // after GetPath strips the Authentication prefix.
                    sb.AppendLine(GetPath(valueChildren.Path) + "=" + GetValue(valueChildren.Value<string>()));
                }
            }
        }
    }

    public class PublishSettingFields
    {
        /// <summary>
        /// Read from the publish setting file. Newtonsoft matches the Fields name without regard to
        /// case.
        /// </summary>
        public IEnumerable<PublishSettingField> Fields { get; set; }
    }

    public class PublishSettingField
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Prefixes Key with the JSONPath recursive-descent operator, so Key "SiteName" gives
        /// "$..SiteName".
        /// </summary>
        public string XPath => "$.." + Key;
    }
}
