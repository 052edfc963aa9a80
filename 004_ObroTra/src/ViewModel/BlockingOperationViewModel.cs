/*
 * Supplies the text for a blocking-error screen. The administrator contact is read once from the
 * loaded settings when the view model is built. The four message properties look up their
 * localized resource strings each time they are read.
 */
using Infrastructure;
using Model.Settings;
using ObroTra.Util;
using System;

namespace ObroTra.ViewModel
{
    public class BlockingOperationViewModel : ViewModelBase
    {
        private String _adminContact;

        public String AdminContact
        {
            get
            {
                return this._adminContact;
            }
            set
            {
                _adminContact = value;
                OnPropertyChanged(() => AdminContact);
            }
        }

        public String InternalError
        {
            // Computed on every read with no change notification, so a binding shows the resource
            // text current at the moment it reads.
            get { return ResourceUtil.FindResource("BlockingOperationView_internal_error"); }
        }

        public String PleaseCallTheAdministrator
        {
            get { return ResourceUtil.FindResource("BlockingOperationView_please_call_the_administrator"); }
        }

        public String YourJobWasClosed
        {
            get { return ResourceUtil.FindResource("BlockingOperationView_your_job_was_closed"); }
        }

        public String AllYourDataAreSafeByYourReleaseCode
        {
            get { return ResourceUtil.FindResource("BlockingOperationView_all_your_data_are_safe"); }
        }

        public BlockingOperationViewModel()
        {
            // The settings are loaded only here, so later changes to the stored admin contact are
            // not seen unless AdminContact is set again.
            SettingModel setting = InfraFactory.CreateInstance<ISettingInfra>().Load();

            AdminContact = setting.AdminContact;
        }
    }
}
