/*
 * Declares releasing a job by code, fetching a release session by id, and reporting a print
 * operation.
 */
namespace GaldeNix.Facade
{
  public interface IReleaseFacade
  {
    Model.ResponseModel ReleaseJob(string jobReleaseCode);

    Model.ResponseModel GetReleaseSession(string sessionID);

    Model.ResponseModel ReportPrintOperation(Model.Report.ReportPrintOperationModel report);
  }
}
