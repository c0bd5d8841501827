/*
 * Defines a callback type that receives event payloads by pointer.
 */
namespace GTL_commons_Interfaces {

    /// <summary>
    /// Declared unsafe because the payload pointer must point to an unmanaged type.
    /// </summary>
    public unsafe delegate void HandleEventDelegate(StandardTr1.EventPayload* e);

}
