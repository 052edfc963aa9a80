/*
 * Turns a finished release action into the application's response model. The public
 * Map(ReleaseAction) copies the action URL and parameters. It then maps the header status and,
 * when present, the job release and session parts of the body through private overloads, which
 * walk job, documents and files in turn. Absent nested parts become null rather than empty
 * objects, and a missing API response raises an exception carrying the action's level-3 status
 * message.
 */
using GaldeNix.action;
using GaldeNix.data;
using GaldeNix.data.header;
using GaldeNix.data.jobrelease;
using GaldeNix.data.session;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldeNix.Facade.Mapping
{
  internal static class Mapper
  {
    public static Model.ResponseModel Map(ReleaseAction action)
    {
      // Without a received API reply, callers get an exception instead of an empty model.
      if (action.ReceivedReleaseAPIResponse == null) { throw new Exception(action.statusLevel3_Message); }
      Model.ResponseModel response = new Model.ResponseModel();
      data.Response originalResponse = action.ReceivedReleaseAPIResponse;
      response.Url = action.ActionUrl;
      // The password is left out: callers log these parameters.
      response.Parameters = action.Parameters.Where(p => p.Key != OperatorLogin.PARAM_PASSWORD).ToDictionary(p => p.Key, p => p.Value);

      // The reply must have a header; only its status is checked, and without a status the
      // response header stays unset.
      if (originalResponse.Header.Status != null)
      {
        response.Header = new Model.Header.HeaderModel()
        {
          Status = Map(originalResponse.Header.Status)
        };
      }

      if (originalResponse.Body != null)
      {
        // A body object is created whenever the reply has a body, even if it holds neither a job
        // release nor a session.
        response.Body = new Model.ResponseBodyModel();
        if (originalResponse.Body.Jobrelease != null)
        {
          response.Body.JobRelease = Map(originalResponse.Body.Jobrelease);
        }
        if (originalResponse.Body.Session != null)
        {
          response.Body.Session = Map(originalResponse.Body.Session);
        }
      }
      return response;
    }

    #region JobRelease
    /// <summary>
    /// Maps the release summary; the job and the release's documents are mapped together because
    /// the documents end up on the job model.
    /// </summary>
    private static Model.JobRelease.JobReleaseModel Map(JobRelease jrelease)
    {
      return new Model.JobRelease.JobReleaseModel()
      {
        SessionID = jrelease.Id,
        ETC = jrelease.Etc,
        TotalPages = jrelease.Totalpages,
        Job = Map(jrelease.Job, jrelease.Documents)
      };
    }

    private static Model.JobRelease.JobModel Map(JobReleaseJob jrjob, JobReleaseDocuments jrdocuments)
    {
      // A missing job gives null, and then the documents are not mapped at all.
      Model.JobRelease.JobModel jrJobmodel = null;
      if (jrjob != null)
      {
        jrJobmodel = new Model.JobRelease.JobModel()
        {
          Created = jrjob.Created,
          ServiceDisplay = jrjob.Service.Display,
          ServiceName = jrjob.Service.Name,
          Documents = Map(jrdocuments)
        };
      }
      return jrJobmodel;
    }

    /// <summary>
    /// Returns null, not an empty list, when documents or their list are absent. Null entries are
    /// skipped. The status is parsed without regard to case, and an unknown status text makes
    /// Enum.Parse throw.
    /// </summary>
    private static IEnumerable<Model.JobRelease.DocumentModel> Map(JobReleaseDocuments jrdocuments)
    {
      List<Model.JobRelease.DocumentModel> jrDocModel = null;
      if (jrdocuments != null && jrdocuments.Document != null)
      {
        jrDocModel = new List<Model.JobRelease.DocumentModel>();
        foreach (JobReleaseDocument document in jrdocuments.Document)
        {
          if (document != null)
          {
            Model.JobRelease.DocumentModel jrDocument = new Model.JobRelease.DocumentModel()
            {
              Mime = document.General.Original.Mime,
              Name = document.General.Original.Name,
              Pages = document.General.Original.Pages,
              Status = (Model.Enums.DocumentStatusEnum)Enum.Parse(typeof(Model.Enums.DocumentStatusEnum), document.General.Original.Status, true),
              Size = document.General.Original.Size,
              PreviewUrl = document.General.Preview,
              ThumbUrl = document.General.Thumb,
              Files = Map(document.Files, document.General.Original.Mime)
            };
            jrDocModel.Add(jrDocument);
          }
        }
      }
      return jrDocModel;
    }

    /// <summary>
    /// Maps a document's files the same way documents are mapped: null when absent, null entries
    /// skipped, status parsed without regard to case, and a missing URL turned into an empty
    /// string. The document's original MIME type is passed in for the page rule below.
    /// </summary>
    private static IEnumerable<Model.JobRelease.FileModel> Map(JobReleaseDocumentFiles jrdFiles, string originalMime)
    {
      List<Model.JobRelease.FileModel> jrDFilesModel = null;
      if (jrdFiles != null && jrdFiles.File != null)
      {
        jrDFilesModel = new List<Model.JobRelease.FileModel>();
        foreach (JobReleaseDocumentFile jrdFile in jrdFiles.File)
        {
          if (jrdFile != null)
          {
            Model.JobRelease.FileModel jrfModel = new Model.JobRelease.FileModel()
            {
              Id = jrdFile.Fileid,
              Mime = jrdFile.Mime,
              Name = jrdFile.Name,
              Pages = jrdFile.Pages,
              Status = (Model.Enums.FileStatusEnum)Enum.Parse(typeof(Model.Enums.FileStatusEnum), jrdFile.Status, true),
              Size = jrdFile.Size,
              Downloads = jrdFile.Downloads,
              StatusDescription = jrdFile.Statusdesc,
              Url = jrdFile.Url ?? string.Empty
            };
            // A file reporting 0 pages is counted as 1 when IsImage accepts the document's
            // original MIME type, not the file's own, so such an image still shows one page.
            if (jrfModel.Pages == 0 && Commons.Utils.MimeTypeUtils.IsImage(originalMime))
            {
              jrfModel.Pages = 1;
            }
            jrDFilesModel.Add(jrfModel);
          }
        }
      }
      return jrDFilesModel;
    }

    #endregion

    #region Header
    public static Model.Header.HeaderStatusModel Map(HeaderStatus headerStatus)
    {
      // The numeric code is cast to the enum without a check, so a code with no matching enum
      // member is kept as its raw number.
      Model.Header.HeaderStatusModel headerStatusModel = new Model.Header.HeaderStatusModel()
      {
        Code = (Model.Enums.StatusCodeEnum)headerStatus.code,
        Severity = headerStatus.severity,
        Message = headerStatus.message,
        OptionalMessage = headerStatus.optionalmessage
      };
      return headerStatusModel;
    }
    #endregion

    #region Session

    private static Model.Session.SessionModel Map(Session session)
    {
      Model.Session.SessionModel sessionModel = new Model.Session.SessionModel();
      // A session with no directory maps to an empty session model rather than to null.
      if (session.Directory != null)
      {
        sessionModel.Directory = new Model.Session.SessionDirectoryModel()
        {
          Tou = session.Directory.Tou
        };
      }
      return sessionModel;
    }

    #endregion
  }
}
