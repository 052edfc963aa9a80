/*
 * Logs an operator in and out against the release server, keeping the session cookies in the
 * stored settings. Each call loads the settings, builds an action carrying the app id, base URL,
 * culture and cookies, runs it, saves the settings back and maps the action to a response model.
 */
using GaldeNix.action;
using Infrastructure;
using Settings =  Model.Settings;
using System.Collections.Generic;

namespace GaldeNix.Facade.Impl
{
  internal class OperatorFacade : IOperatorFacade
  {
    private Infrastructure.ISettingInfra _settingsBusiness = Infrastructure.InfraFactory.CreateInstance<Infrastructure.ISettingInfra>(string.Empty);

    public Model.ResponseModel Login(string email, string password)
    {
      Settings.SettingModel settings = _settingsBusiness.Load();
      // Login starts from an empty cookie set, so no earlier session cookie is sent along with the
      // credentials.
      settings.Cookies.Clear();
      ReleaseAction loginAction = new OperatorLogin()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string, string>()
          {
            {"email",email},
            {"password",password}
          }
      };

      loginAction.Culture = settings.Culture;
      loginAction.Cookies = settings.Cookies;
      loginAction.DoAction();
      // Whatever cookies the login returns replace the stored set; none come back when the server
      // was not reached.
      if (loginAction.ReceivedCookies != null)
      {settings.Cookies = loginAction.ReceivedCookies; }
      _settingsBusiness.Save(settings);

      return GaldeNix.Facade.Mapping.Mapper.Map(loginAction);
    }

    public Model.ResponseModel Logout()
    {
      Settings.SettingModel settings = _settingsBusiness.Load();
      // Logout sends the logout action, with reason "0" (active logout) as its only parameter.
      OperatorLogout logoutAction = new OperatorLogout()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl
      };
      logoutAction.Parameters = new Dictionary<string, string>()
          {
            {"reason","0"}
          };
      logoutAction.Culture = settings.Culture;
      logoutAction.Cookies = settings.Cookies;
      logoutAction.DoAction();
      // Only the operator session cookie is dropped, and other stored cookies such as the station
      // tag stay; this happens whether or not the logout call succeeded.
      settings.Cookies.Remove("ePrintOperatorSession");
      _settingsBusiness.Save(settings);
      return GaldeNix.Facade.Mapping.Mapper.Map(logoutAction);

    }

  }

}
