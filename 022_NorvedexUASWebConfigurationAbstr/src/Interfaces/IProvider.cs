/*
 * IsEnabled is the one switch shared by Saml2, Jalririo, Windows and OAuth2Provider.
 */
namespace Norvedex.UAS.Web.Configuration.Abstractions.Interfaces
{
  public interface IProvider
  {
    bool IsEnabled { get; set; }
  }
}
