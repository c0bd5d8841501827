namespace GTL_commons_Interfaces { 
  //! Represents a normalized Uniform Resource Locator. Specific to HREF.
  /*!
    The class is generic and should be tighten up if used outside of HREF context.
  */
  public interface IURL {
    void cleanup();
    /**
     \brief Uniform Resource Identifier Syntax [Source: RFC 2396]
     Source: https://docs.oracle.com/javase/8/docs/api/index.html?java/net/URI.html
     **/
    string getScheme();
    void setScheme(string scheme);
    string getHostname();
    void setHostname(string hostname);
    int getPort();
    void setPort(int port);
    string getPath();
    void setPath(string path);
    string getQuery();
    void setQuery(string query);
    bool isValid();
    string getRawURLString();
  };
}
