/*
 * Manages this station's registration with the release server: checking its status, activating it
 * with a code, and confirming or rejecting activation. Each method loads the settings, runs a
 * server action with the stored cookies, and replaces those cookies when any came back. For status
 * and activation it also copies station details into the settings when the reply names a partner.
 * It then saves the settings and maps the action to a response.
 */
using GaldeNix.action;
using Settings = Model.Settings;
using System.Collections.Generic;
using Infrastructure;
using System;

namespace GaldeNix.Facade.Impl
{
  internal class StationFacade : IStationFacade
  {
    private Infrastructure.ISettingInfra _settingsBusiness = InfraFactory.CreateInstance<ISettingInfra>();
    /// <summary>
    /// Error code the server returns when the operator session has expired; it triggers the retry
    /// in CheckStationStatus.
    /// </summary>
    private const int OperatorSessionExpiredErrorCode = 7;

    public Model.ResponseModel CheckStationStatus()
    {
      Settings.SettingModel settings = _settingsBusiness.Load();
      ReleaseAction checkStationStatus = CreateStationCheckStatusAction(settings);
      checkStationStatus.DoAction();

      // A retry is tried only when the station and operator cookies were both sent. First the
      // status is checked again without the operator session. If that still reports expiry, the
      // operator session issued by that second call is sent on a third call; when it issued none,
      // the second call's reply is returned.
      if (checkStationStatus.ErrorCode == OperatorSessionExpiredErrorCode && checkStationStatus.Cookies.ContainsKey("ePrintStationTag") && checkStationStatus.Cookies.ContainsKey("ePrintOperatorSession"))
      {
        checkStationStatus = CreateStationCheckStatusAction(settings);
        // With the operator session removed, the server sees only the station cookie on this
        // second call.
        checkStationStatus.Cookies.Remove("ePrintOperatorSession");
        checkStationStatus.DoAction();
        string newOperatorSession;
        if (checkStationStatus.ErrorCode == OperatorSessionExpiredErrorCode && checkStationStatus.ReceivedCookies.TryGetValue("ePrintOperatorSession", out newOperatorSession))
        {
          checkStationStatus = CreateStationCheckStatusAction(settings);
          checkStationStatus.Cookies["ePrintOperatorSession"] = newOperatorSession;
          checkStationStatus.DoAction();
        }
      }

      // The cookies of whichever call ran last are the ones stored.
      if (checkStationStatus.ReceivedCookies != null)
      {settings.Cookies = checkStationStatus.ReceivedCookies; }

      // Station name and tag are updated only when the reply carried a partner; otherwise the
      // stored values stay.
      if (checkStationStatus.Partner != null)
      {
        settings.Partner = checkStationStatus.Partner;
        settings.PrinterName = checkStationStatus.StationName;
        settings.StationTagg = checkStationStatus.StationTagg;
      }
      _settingsBusiness.Save(settings);
      return GaldeNix.Facade.Mapping.Mapper.Map(checkStationStatus);
    }

    /// <summary>
    /// Builds a parameterless status check from the stored app id, base URL, culture and cookies; a
    /// fresh action is built for each attempt.
    /// </summary>
    private static StationCheckStatus CreateStationCheckStatusAction(Settings.SettingModel settings)
    {
      return new StationCheckStatus()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Culture = settings.Culture,
        Cookies = settings.Cookies
      };
    }

    public Model.ResponseModel ActivateStation(string stationCode)
    {
      Settings.SettingModel settings = _settingsBusiness.Load();
      // Activation starts from an empty cookie set, so no previous station or operator session is
      // sent.
      settings.Cookies.Clear();
      ReleaseAction activateStation = new StationActivation()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string, string>()
          {
            {"station",stationCode}
          }
      };
      activateStation.Culture = settings.Culture;
      activateStation.Cookies = settings.Cookies;
      activateStation.DoAction();

      if (activateStation.ReceivedCookies != null)
      {settings.Cookies = activateStation.ReceivedCookies; }
      if (activateStation.Partner != null)
      {
        settings.Partner = activateStation.Partner;
        settings.PrinterName = activateStation.StationName;
        // The printer id is reset to 0 on every activation whose reply names a partner.
        settings.PrinterId = 0;
        settings.StationTagg = activateStation.StationTagg;
        settings.CostBw = Convert.ToDecimal(activateStation.PriceBW);
        settings.CostColor = Convert.ToDecimal(activateStation.PriceColor);
      }
      _settingsBusiness.Save(settings);

      return GaldeNix.Facade.Mapping.Mapper.Map(activateStation);
    }

    public Model.ResponseModel ActivationConfirm(bool activate, string rejectMessage)
    {
      Settings.SettingModel settings = _settingsBusiness.Load();
      ReleaseAction operatorLogin = new ConfirmActivation()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string,string>()
          {
            {"station",activate?"1":"0" },
            {"text",rejectMessage }
          }
      };
      operatorLogin.Culture = settings.Culture;
      operatorLogin.Cookies = settings.Cookies;
      operatorLogin.DoAction();
      // The stored cookies are replaced only when the server was reached.
      if (operatorLogin.ReceivedCookies != null)
      {settings.Cookies = operatorLogin.ReceivedCookies; }
      _settingsBusiness.Save(settings);

      return GaldeNix.Facade.Mapping.Mapper.Map(operatorLogin);
    }
  }
}
