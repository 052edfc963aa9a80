/*
 * Defines the settings contract: checking for, saving and loading the stored settings, and
 * classifying a MIME type against the configured supported formats, including choosing its icon.
 */
using System;
using Model.Settings;

namespace Infrastructure
{
    public interface ISettingInfra
    {
        bool CheckFileExists();
        void Save(SettingModel settings);
        SettingModel Load();

        bool IsSupportedFile(string mime);
        bool IsPDF(string mime);
        bool IsImage(string mime);
        bool IsTXT(string mime);
        bool IsWord(string mime);
        bool IsExcel(string mime);
        bool IsPPT(string mime);
        bool IsDocument(string mime);
        Uri IconExtension(string mime);
    }
}
