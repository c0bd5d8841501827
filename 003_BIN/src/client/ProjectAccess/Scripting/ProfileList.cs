/*
 * Exposes the configured connection providers to COM scripts as a list of read-only profiles. The
 * public constructor turns each provider in the configuration manager's Providers values into a
 * cProfile, then marks the last one as the current Profile. The indexer and Items send a string to
 * the name lookup and any other value to the position lookup. A successful name lookup also moves
 * the current Profile, while a position lookup leaves it unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GARRETRA.EG.SDS.Configuration;

namespace GARRETRA.EG.Scripting
{
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.ProfileList"),
    System.Runtime.InteropServices.Guid("E80CEEFB-80EF-4CED-AA13-571D8BEF695A")]
    public class ProfileList : IEnumerable, ISASEGProfiles
    {
        private cProfile _profile;
        private List<cProfile> _list = new List<cProfile>();

        public ProfileList()
        {			
            foreach (GARRETRA.EC.Directory.Metadata.Provider connSetting in ConfigurationManager.Instance.Providers.Values)
            {
                // Each Join gets a one-element array, so it returns HostNames or Ports unchanged,
                // with null becoming an empty string.
                _list.Add(new cProfile(connSetting.ProviderName, connSetting.Description, string.Join(" ", new string[] { connSetting.HostNames }), string.Join(" ", new string[] { connSetting.Ports })));
            }

            // The last provider added becomes the current profile; with no providers configured it
            // stays null.
            _profile = Count > 0 ? _list[Count - 1] : null;
        }

        /// <summary>
        /// Copies the references held by another list, so both lists share the same cProfile
        /// objects.
        /// </summary>
        internal ProfileList(ProfileList profileList)
        {
            foreach (cProfile profile in profileList)
            {
                _list.Add(profile);
            }

            // The source must hold at least one profile, because its last element is read here.
            _profile = _list[Count - 1];
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public cProfile Profile
        {
            get { return this._profile; }
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public ISASEGProfile this[object index]
        {
            get
            {
                // A null key gives null rather than reaching either lookup.
                if (index == null)
                    return null;

                string s = index as string;
                if (s != null)
                    return getProfile(s);

                // Non-string keys, such as a boxed double 1.0 passed from a script, are converted
                // with Convert.ToInt32 and used as positions.
                int i = Convert.ToInt32(index);
                return getProfile(i);
            }
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public ISASEGProfile Items(object index)
        {
            return this[index];
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public cProfile getProfile(string n)
        {
            bool bFound = false;

            for (int i = 0; i < Count; i++)
            {
                // CompareTo uses culture-sensitive comparison; with duplicate names the first
                // match wins.
                if (_list[i].Name.CompareTo(n) == 0)
                {
                    // Side effect: a found name also becomes the current Profile for later reads.
                    _profile = _list[i];
                    bFound = true;
                    break;
                }
            }

            if (bFound)
            {
                return _profile;
            }
            else
            {
                return null;
            }
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public cProfile getProfile(int index)
        {
            // Positions at or beyond Count give null instead of throwing.
            if (index < Count)
            {
                return _list[index];
            }
            else
            {
                return null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ProgId("MibeRa.Profile"),
    System.Runtime.InteropServices.Guid("79D02B7B-BEA0-479C-9C3E-9FB135213FCC")]
    public class cProfile : ISASEGProfile
    {
        private string m_Name;
        private string m_Description;
        private string m_HostName;
        private string m_Port;

        [System.Runtime.InteropServices.ComVisible(true)]
        public string Name { get { return m_Name; } }
        [System.Runtime.InteropServices.ComVisible(true)]
        public string Description { get { return m_Description; } }
        [System.Runtime.InteropServices.ComVisible(true)]
        public string HostName { get { return m_HostName; } }
        [System.Runtime.InteropServices.ComVisible(true)]
        public string Port { get { return m_Port; } }


        /// <summary>
        /// Leaves all four fields null.
        /// </summary>
        public cProfile()
        {

        }

        public cProfile(String n, String d, String h, String p)
        {
            m_Name = n;
            m_Description = d;
            m_HostName = h;
            m_Port = p;
        }

        [System.Runtime.InteropServices.ComVisible(true)]
        public bool Compare(cProfile p)
        {
            // A null argument never counts as equal.
            if (p == null)
            {
                return false;
            }

            bool bSame = false;
            // All four strings must match for the profiles to count as the same.
            if (Name.CompareTo(p.Name) == 0 &&
                    Description.CompareTo(p.Description) == 0 &&
                    HostName.CompareTo(p.HostName) == 0 &&
                    Port.CompareTo(p.Port) == 0)
            {
                bSame = true;
            }

            return bSame;
        }
    }
}
