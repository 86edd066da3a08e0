/*
 * Turns the decoded server reply into an UpdateResponse. The text "Not Available", in any letter
 * case, gives an unavailable response with a null version and URL. Any other text is parsed as XML
 * with NewVersion and URL taken from the root element. Invalid XML, or a root element that is not
 * named Update, gives null.
 */
using System;
using System.Xml;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.Update
{
    /// <summary>
    /// Summary description for UpdateResponse.
    /// </summary>
    public class UpdateResponse
    {
        private string m_version;
        private string m_url;
        private bool m_available;

        public string Version { get { return m_version; } }
        public string Url { get { return m_url; } }
        public bool Available { get { return m_available; } }

        public static UpdateResponse Parse(string response)
        {
            try
            {
                UpdateResponse updateResponse = null;
                if (String.Compare(response, "Not Available", true) == 0)
                {
                    updateResponse = new UpdateResponse(false, null, null);
                }
                else
                {
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.LoadXml(response);
					
					XmlNode updateNode = xmlDoc.SelectSingleNode("Update");

                    if (updateNode != null)
                    {
                        // A missing attribute makes the indexer return null, so .Value throws, and
                        // the catch below returns null.
                        updateResponse = new UpdateResponse(
                            true, 
                            updateNode.Attributes["NewVersion"].Value,
                            updateNode.Attributes["URL"].Value);
                    }
                }

                return updateResponse;
            }
            catch (Exception exc)
            {
                Trace.UnexpectedError(exc);
                return null;
            }
        }

        private UpdateResponse(bool available, string version, string url)
        {
            m_available = available;
            m_version = version;
            m_url = url;
        }
    }
}
