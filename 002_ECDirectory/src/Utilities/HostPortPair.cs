/*
 * Turns whitespace-separated host and port lists into host:port pairs and compares collections of
 * those pairs. HostPortSet.Populate splits both lists and pairs them by position, or repeats a
 * lone host or port across the other list. SetsAreEqual, Intersect and Difference all rely on
 * List.Contains, which calls HostPortPair.Equals. That method needs an exact port match and
 * compares hosts ignoring case; it also matches a dotted name against a bare name equal to its
 * first label. Hosts and Ports collapse to a single value when every entry agrees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GARRETRA.EC.Directory.Metadata.Utilities
{
   public class HostPortPair
   {
      public HostPortPair(string host, string port)
      {
         Host = host;
         // int.Parse throws FormatException for non-numeric text, and Populate turns that into an
         // ArgumentException.
         Port = int.Parse(port, CultureInfo.InvariantCulture);
      }

      public HostPortPair(string host, int port)
      {
         Host = host;
         Port = port;
      }

      public string Host
      {
         get;
         private set;
      }

      public int Port
      {
         get;
         private set;
      }

      public override bool Equals(object obj)
      {
         if (obj == null)
         {
            return false;
         }
         if (!(obj is HostPortPair))
         {
            return false;
         }
         HostPortPair target = obj as HostPortPair;
         // Ports are compared first, so pairs with different ports never match, whatever their
         // hosts.
         if (!target.Port.Equals(Port))
         {
            return false;
         }
         string targetHost = target.Host;
         // null, null - "True"
         if (Host == null && targetHost == null)
         {
            return true;
         }
         // One is null , the other is non-null - "False"
         if (Host == null || targetHost == null)
         {
            return false;
         }
         //case-insensitive host comparisons
         if (string.Compare(Host, targetHost, StringComparison.InvariantCultureIgnoreCase) == 0)
         {
            return true;
         }
         // A dotted host also matches a bare host equal to its first label, ignoring case:
         // "Server.corp.example" matches "server". The else branch only runs when this host has no
         // dot. So for "a.x" against "a.y", the prefix "a" is compared with "a.y", the else branch
         // is skipped, and the result is false.
         int position = Host.IndexOf('.');
         if (position > -1)
         {
            if (string.Compare(Host.Substring(0, position), targetHost, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               return true;
            }
         }
         else
         {
            position = targetHost.IndexOf('.');
            if (position > -1)
            {
               if (string.Compare(targetHost.Substring(0, position), Host, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  return true;
               }
            }
         }
         return false;
      }

      public override int GetHashCode()
      {
         return ToString().GetHashCode();
      }

      public string DisplayString
      {
         get
         {
            return ToString();
         }
      }

      public override string ToString()
      {
         return string.Format("{0}:{1}", Host, Port.ToString(CultureInfo.InvariantCulture));
      }
   }

   public class HostPortSet
   {
      /// <summary>
      /// One or more whitespace characters separate entries in the host and port lists.
      /// </summary>
      System.Text.RegularExpressions.Regex m_HostPortRegex = new System.Text.RegularExpressions.Regex(@"\s+", System.Text.RegularExpressions.RegexOptions.Compiled);

      List<HostPortPair> m_items = new List<HostPortPair>();

      public HostPortSet()
      { }

      /// <summary>
      /// The copy gets its own list but shares the same pair objects, whose setters are private.
      /// </summary>
      public HostPortSet(HostPortSet source)
      {
         m_items.AddRange(source.m_items);
      }

      /// <summary>
      /// Returns the live list, so adding to or clearing it changes this set.
      /// </summary>
      public List<HostPortPair> Items
      {
         get
         {
            return m_items;
         }
      }

      public string DisplayString
      {
         get
         {
            StringBuilder buffer = new StringBuilder();
            for (int position = 0; position < m_items.Count; position++)
            {
               HostPortPair item = m_items[position];
               // Every entry gets a leading space, and the first one is removed below, so two
               // pairs give "a:1 b:2".
               buffer.AppendFormat(" {0}", item.DisplayString);
            }
            if (buffer.Length > 0)
            {
               buffer.Remove(0, 1);
            }
            return buffer.ToString();
         }
      }

      /// <summary>
      /// When every host matches the first one ignoring case, only the first spelling is returned,
      /// so "A a" gives "A" and "a b" stays "a b". An empty set returns null.
      /// </summary>
      public string Hosts
      {
         get
         {
            StringBuilder buffer = new StringBuilder();
            string comparison = null;
            bool identical = true;
            foreach (HostPortPair item in m_items)
            {
               if (comparison == null)
               {
                  comparison = item.Host;
               }
               else
               {
                  buffer.Append(" ");
                  identical = identical && (string.Compare(item.Host, comparison, StringComparison.InvariantCultureIgnoreCase) == 0);
               }
               buffer.Append(item.Host);
            }
            if (identical)
            {
               return comparison;
            }
            return buffer.ToString();
         }
      }

      public string Ports
      {
         get
         {
            StringBuilder buffer = new StringBuilder();
            // -1 marks that no port has been seen yet, so an empty set returns "-1".
            int comparison = -1;
            bool identical = true;
            foreach (HostPortPair item in m_items)
            {
               if (comparison == -1)
               {
                  comparison = item.Port;
               }
               else
               {
                  buffer.Append(" ");
                  identical = identical && item.Port == comparison;
               }
               buffer.Append(item.Port.ToString(CultureInfo.InvariantCulture));
            }
            if (identical)
            {
               return comparison.ToString(CultureInfo.InvariantCulture);
            }
            return buffer.ToString();
         }
      }

      /// <summary>
      /// Replaces the current contents with pairs built from the two lists.
      /// </summary>
      public void Populate(string hostProperty, string portProperty)
      {
         if (string.IsNullOrWhiteSpace(hostProperty))
         {
            throw new ArgumentException("Host list is empty.", "hostProperty");
         }
         if (string.IsNullOrWhiteSpace(portProperty))
         {
            throw new ArgumentException("Port list is empty.", "portProperty");
         }
         // Items are cleared before parsing, so if an exception is thrown, the set keeps only the
         // pairs added before it.
         Items.Clear();
         // Trimming first keeps Split from making empty entries at either end.
         string[] hosts = m_HostPortRegex.Split(hostProperty.Trim());
         string[] ports = m_HostPortRegex.Split(portProperty.Trim());
         try
         {
            if (hosts.GetLength(0) == ports.GetLength(0))
            {
               // Equal counts are paired by position: "h1 h2" with "80 81" gives h1:80 and h2:81.
               for (int index = 0; index < hosts.GetLength(0); index++)
               {
                  Items.Add(new HostPortPair(hosts[index], ports[index]));
               }
            }
            else if (ports.GetLength(0) == 1)
            {
               // A single port is used for every host: "h1 h2" with "389" gives h1:389 and h2:389.
               for (int index = 0; index < hosts.GetLength(0); index++)
               {
                  Items.Add(new HostPortPair(hosts[index], ports[0]));
               }
            }
            else if (hosts.GetLength(0) == 1)
            {
               // A single host is paired with every port: "h1" with "80 81" gives h1:80 and h1:81.
               for (int index = 0; index < ports.GetLength(0); index++)
               {
                  Items.Add(new HostPortPair(hosts[0], ports[index]));
               }
            }
            else
            {
               // This covers unequal counts where neither list has one entry, such as two hosts
               // and three ports.
               throw new ArgumentException("Host and port lists do not match.");
            }
         }
         catch (FormatException)
         {
            // Only FormatException from int.Parse is translated here; any other exception from
            // parsing passes through unchanged.
            throw new ArgumentException("Port list is not a valid list of numeric ports.", "portProperty");
         }
      }

      /// <summary>
      /// Counts must match, and every pair here must be found in the target by Equals. The check
      /// runs in one direction only, so with duplicates {a, a} against {a, b} returns true.
      /// </summary>
      public bool SetsAreEqual(HostPortSet target)
      {
         if (target == null)
         {
            return false;
         }
         if (m_items.Count != target.Items.Count)
         {
            return false;
         }
         foreach (HostPortPair pair in m_items)
         {
            if (!target.m_items.Contains(pair))
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Scans the smaller set and looks each pair up in the larger one, returning true at the
      /// first shared pair.
      /// </summary>
      public static bool Intersect(HostPortSet source, HostPortSet target)
      {
         HostPortSet smallSet = target;
         HostPortSet largeSet = source;
         if (source.Items.Count < target.Items.Count)
         {
            smallSet = source;
            largeSet = target;
         }
         foreach (HostPortPair pair in smallSet.Items)
         {
            if (largeSet.Items.Contains(pair))
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Collects the pairs of source that match nothing in target, as new pair objects; an empty
      /// target gives a copy of all of source.
      /// </summary>
      public static HostPortSet Difference(HostPortSet source, HostPortSet target)
      {
         HostPortSet result = new HostPortSet();
         foreach (HostPortPair pair in source.m_items)
         {
            if (!target.m_items.Contains(pair))
            {
               result.Items.Add(new HostPortPair(pair.Host, pair.Port));
            }
         }
         return result;
      }
   }
}
