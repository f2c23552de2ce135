/*
 * Base view model that adds IconPath, the icon file inside the resources folder under the
 * application's base directory.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;

namespace Lornetec.CompareTool.CustomControls
{
    public abstract class LornetecViewModelBase : ViewModelBase
    {
        public string IconPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.ResourcesFolder,
            Constants.IconName);
    }
}
