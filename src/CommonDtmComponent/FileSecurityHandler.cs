using System;
using System.IO;
using System.Security.AccessControl;

namespace CommonDtmComponent
{
    /// <summary>
    /// Class for providing user with resource access permission
    /// </summary>
    public class FileSecurityHandler
    {
        /// <summary>
        /// Method to assign permissions to resources
        /// </summary>
        /// <param name="filepath">file path to which user needs to be granted access</param>
        public void SetPermissionForResource(string filepath)
        {
            // Any failure, such as a missing file or lacking rights to change the access list, is
            // swallowed and the file keeps its old permissions.
            try
            {
                //Get file info instance
                var fileInfo = new FileInfo(filepath);

                // Get Security info
                var fileSecurity = fileInfo.GetAccessControl();

                // Assign access rule for user
                fileSecurity.AddAccessRule(new FileSystemAccessRule("Users",
                    FileSystemRights.ReadAndExecute,
                    AccessControlType.Allow));
                // Write is added as a separate allow rule alongside ReadAndExecute; the rules are
                // only applied once SetAccessControl runs.
                fileSecurity.AddAccessRule(new FileSystemAccessRule("Users",
                    FileSystemRights.Write,
                    AccessControlType.Allow));

                // Set access control here
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception)
            {
                // Error exception handling
            }
        }
    }
}
