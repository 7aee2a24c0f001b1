/*
 * Resolves the reference filter configuration path through the kernel, swapping in an
 * isolated-storage copy when the data folder is zipped; call
 * SetReferenceFilterConfigurationFilePath first, then load, then release.
 */
#region Using directives

using System;

using ArchitectureLayer.Architecture;

#endregion

namespace CommonServicesPresenter.Helper
{
	public class ReferenceFilteringManager
	{
		private string _referenceFilterConfigurationFilePath;

		private readonly IKernel _kernel;

		private string[] _tempFileInformation;
		public ReferenceFilteringManager(IKernel kernel)
		{
			_kernel = kernel;
			_tempFileInformation = new string[2];
		}
		public void SetReferenceFilterConfigurationFilePath(
			string path = @"data\TopologyFiles\SparePartConfiguration")
		{
			_referenceFilterConfigurationFilePath = path;
		}
		public string LoadReferenceInformation()
		{
			var path = string.Empty;
			try
			{
				path = _kernel.GetFullAbsoluteDataPath(null, _referenceFilterConfigurationFilePath);
				if (_kernel != null && _kernel.FilesManager.DataFolderZipped)
				{
					_tempFileInformation = _kernel.FilesManager.ExtractFileToIsoLatedStorage(path);
					// Entry 0 becomes the returned path; entry 1 is kept for
					// ReleaseTempFileInformation to delete.
					path = _tempFileInformation[0];
				}
			}
			catch (Exception) { }

			// Exceptions are swallowed, so this returns empty if resolution failed, or the
			// resolved path if extraction failed.
			return path;
		}

		public void ReleaseTempFileInformation()
		{
			if (_tempFileInformation != null && _tempFileInformation.Length > 0)
			{
				_kernel.FilesManager.DeleteIsolatedStorageFile(_tempFileInformation[1]);
				// Nulling the array makes repeated release calls do nothing.
				_tempFileInformation = null;
			}
		}
	}
}
