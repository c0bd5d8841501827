/*
 * Exposes portable event type identifiers as read-only ints, one for each event kind, covering All
 * and Generic as well as selection, visibility, request and response, data processing, and busy
 * and ready states.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IExposedPortableEvents
    {
        int All { get; }

        int SymbolChanged { get; }

        int ColorChanged { get; }

        int ExcludedChanged { get; }

        int LabeledChanged { get; }

        int HiddenChanged { get; }

        int SelectedChanged { get; }

        int Generic { get; }

        int Response { get; }

        int Request { get; }

        int ContentComplete { get; }

        int CurrentSectionChanged { get; }

        int Action { get; }

        /// <summary>
        /// Member casing varies (Dataendedprocessing, Datachange, ContentComplete), so names must
        /// be matched exactly as written.
        /// </summary>
        int Dataendedprocessing { get; }

        int Databeganprocessing { get; }

        int CurrentValueChanged { get; }

        int Ready { get; }

        int Busy { get; }

        int Datachange { get; }

        int Dataupdate { get; }

        int Unselect { get; }

        int Select { get; }

        int Show { get; }

        int Hide { get; }
    }
}
