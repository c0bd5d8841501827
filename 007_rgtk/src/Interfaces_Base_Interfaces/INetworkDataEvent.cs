/*
 * Describes a portable event that carries one network exchange. This includes the URL object, the
 * request address and posted content, and the response code, headers, content and error.
 */
namespace GTL_commons_Interfaces { 
  public interface INetworkDataEvent : IPortableEvent {
    IURL getURL();
    void setURL(IURL URL);
    int getResponseCode();
    void setResponseCode(int responseCode);
    System.Collections.Generic.List<string> getHeaders();
    void setHeaders(System.Collections.Generic.List<string> headers);
    string getContent();
    void setContent(string content);
    string getRequestURL();
    void setRequestURL(string requestURL);
    string getPostContent();
    void setPostContent(string postContent);
    string getResponseContent();
    void setResponseContent(string responseContent);
    string getResponseError();
    void setResponseError(string responseError);
    /// <summary>
    /// Builds a reply event, which sendResponse then takes back as its argument.
    /// </summary>
    INetworkDataEvent createResponse();
    void sendResponse(INetworkDataEvent responseEvent);
  }
}
