/*
 * Turns a numeric HTTP status code string into a list holding a dialog id followed by a localized
 * resource message, for a caller to display. ResponseHandler picks the message by exact string
 * match on the code. For 207 it passes the second item of the response list to
 * GeneratePartialUpdateErrorMessage, which deserializes that JSON and lists each failed item's
 * commercial reference and serial number. Any exception on the way, such as malformed JSON or a
 * null member in the body, is caught and replaced by the unexpected-error pair.
 */
using CommonWebApiLibrary.Model.ResponseInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using CommonWebApiLibrary.Helper.Properties;

namespace CommonWebApiLibrary.Helper
{
    /// <summary>
    /// Maps an HTTP status code string to a dialog id plus a localized message for the user.
    /// </summary>
    public class HttpResponseHandler
    {
        /// <summary>
        /// Always the first item of every non-empty result, so callers can read the message at
        /// index 1.
        /// </summary>
        private const string InformationDialog = "InformationDialog";
        /// <summary>
        /// responseCode must be numeric, e.g. "404" and not "NotFound". Any other text, including
        /// "Timeout", gets the unexpected-error message. The result is empty for "200", for a null
        /// or empty code, and for 207 without a body.
        /// </summary>
        public List<string> ResponseHandler(string responseCode, List<string> responseObject)
        {
            // Stays empty unless a case adds to it, so an empty list tells the caller there is
            // nothing to show.
            List<string> errorDetails = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(responseCode))
                {
                    switch (responseCode)
                    {
                        case "200":
                            break;
                        case "400":
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.BadRequest_Error });
                            break;
                        case "401":
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.Authorization_Error });
                            break;
                        case "403":
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.Forbidden_Error });
                            break;
                        case "404":
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.ResourceNotFound_Error });
                            break;
                        case "409":
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.Conflict_Error });
                            break;
                        // 207 means some items failed. responseObject[1] must hold the JSON body
                        // that lists them.
                        case "207":
                            {
                                // With no list or only one item there is no body to parse, so the
                                // result stays empty instead of reporting an error; for example, a
                                // one-item list gives Count 1 and breaks out.
                                if (responseObject == null || responseObject.Count < 2)
                                {
                                    break;
                                }
                                // Only index 1 is read here; index 0 is ignored.
                                var updationMessage = GeneratePartialUpdateErrorMessage(responseObject[1]);
                                errorDetails.AddRange(new List<string>() { InformationDialog, updationMessage });
                            }
                            break;
                        default:
                            errorDetails.AddRange(new List<string>() { InformationDialog, Resource.APM_UnexpectedError });
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Clearing first guarantees the result is exactly the two-item unexpected-error
                // pair, whatever was added before the failure.
                errorDetails.Clear();
                errorDetails.AddRange(new List<string>() { InformationDialog, Resource.APM_UnexpectedError });
            }

            return errorDetails;
        }

        /// <summary>
        /// Handles partial update for specific failed components
        /// </summary>
        /// <param name="apiResponse"></param>
        private string GeneratePartialUpdateErrorMessage(string apiResponse)
        {
            string errorMessage = string.Empty;

            // If this yields null, an empty string is returned, so the caller still gets the
            // dialog id paired with an empty message.
            var partiallAPIResponse = JsonConvert.DeserializeObject<PartiallAPIResponse>(apiResponse);
            if(partiallAPIResponse!=null)
            { 
                var errorContent = new StringBuilder(Resource.PartialUpdate_Error);
                errorContent.AppendLine();
                foreach (var dataResponse in partiallAPIResponse.Data)
                {
                    // The null-conditional covers only a null entry, which prints blank values; a
                    // null Input or Identification throws and ends in the catch above.
                    var serialNumber = dataResponse?.Input.Identification.assetId.serialNumber;
                    var commercialRef = dataResponse?.Input.Identification.productTypeId.commRef;
                    // Each item begins with a newline, giving one line per failed component under
                    // the header.
                    errorContent.AppendFormat("\nCommercial Reference - {0} , Serial Number - {1}", commercialRef, serialNumber);
                }

                errorContent.AppendLine();
                errorContent.AppendLine(Resource.Contact_Msg);
                errorMessage = errorContent.ToString();
            }
            return errorMessage;
        }
    }
}
