/*
 * Lists map sources. INVALID is set to -1, so WKB takes 0 and each later entry counts up by one.
 */
namespace GTL_commons_Interfaces { 
  /**
   * \ingroup Map_Defs
   * Enumerates supported map services.
   */
  public enum MapProviderType {
    INVALID = -1,
    WKB,
    SASDATASET,
    SASMAPNIK,
    SASMAPNIKLITE,
    MAPNIK,
    MAPLINT,
    CYCLEMAP,
    OSMARENDER,
    CUSTOMOSM,
    CUSTOMSAS,
    ESRIBACKGROUND,
    ESRIGEOMETRY,
  };
}
