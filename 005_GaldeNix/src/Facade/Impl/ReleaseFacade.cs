/*
 * Sends job release requests to the release server: opening a release session from a code,
 * fetching a session by id, and reporting what was printed. Each method loads the stored settings,
 * builds an action with the app id, base URL, culture and stored cookies plus its own parameters,
 * runs it and maps the result. Unlike the operator and station facades, none of these methods
 * saves the settings, so cookies returned by these calls are not kept.
 */
using GaldeNix.action;
using Model.Settings;
using Infrastructure;
using System.Collections.Generic;

namespace GaldeNix.Facade.Impl
{
  internal class ReleaseFacade : IReleaseFacade
  {
    private Infrastructure.ISettingInfra _settingsBusiness = InfraFactory.CreateInstance<ISettingInfra>();

    public Model.ResponseModel ReleaseJob(string jobReleaseCode)
    {
      SettingModel settings = _settingsBusiness.Load();
      ReleaseAction jobReleaseAction = new ReleaseSessionOpen()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string, string>() 
          {
            {"code",jobReleaseCode}
          }
      };

      jobReleaseAction.Culture = settings.Culture;
      jobReleaseAction.Cookies = settings.Cookies;
      jobReleaseAction.DoAction();
      // Map throws when the action received no API response, so a request that got no reply
      // surfaces here as an exception.
      return GaldeNix.Facade.Mapping.Mapper.Map(jobReleaseAction);
    }

    public Model.ResponseModel  GetReleaseSession(string sessionID)
    {
      SettingModel settings = _settingsBusiness.Load();
      ReleaseAction releaseSessionAction = new ReleaseSessionGet()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string,string>() 
          {
            {"job",sessionID}
          }
      };
      releaseSessionAction.Culture = settings.Culture;
      releaseSessionAction.Cookies = settings.Cookies;
      releaseSessionAction.DoAction();
      return GaldeNix.Facade.Mapping.Mapper.Map(releaseSessionAction);
    }

    public Model.ResponseModel ReportPrintOperation(Model.Report.ReportPrintOperationModel report)
    {
      SettingModel settings = _settingsBusiness.Load();
      ReleaseAction reportSessionAction = new ReleaseSessionReport()
      {
        AppId = settings.AppID,
        BaseUrl = settings.BaseUrl,
        Parameters = new Dictionary<string, string>() 
          {
            {"report",report.SessionId},
            {"printed",report.PrintingInfo},
            {"action",report.Action},
            {"note",report.Note},
            {"close",report.Close}
          }
      };
      reportSessionAction.Culture = settings.Culture;
      reportSessionAction.Cookies = settings.Cookies;
      reportSessionAction.DoAction();
      return GaldeNix.Facade.Mapping.Mapper.Map(reportSessionAction);
    }
  }
}
