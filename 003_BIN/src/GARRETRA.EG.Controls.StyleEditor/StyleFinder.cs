using System;
using System.Collections.Generic;
using System.IO;
using GARRETRA.Shared;

namespace GARRETRA.EG.Controls.StyleEditor
{
    /// <summary>Where a style comes from.</summary>
    public enum StyleCategory
    {
        BuiltIn,
        User
    }

    /// <summary>An ODS style the results can be given.</summary>
    public class StyleInfo
    {
        public StyleInfo(string name, StyleCategory category)
        {
            Name = name;
            Category = category;
        }

        public string Name { get; private set; }

        public StyleCategory Category { get; private set; }
    }

    /// <summary>A style defined by a style sheet file.</summary>
    public class FileAssociatedStyle : StyleInfo
    {
        public FileAssociatedStyle(string name, StyleCategory category, string path)
            : base(name, category)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    /// <summary>
    /// Finds the styles: the style sheets (*.css, named by file) in the built-in styles folder and in the user's styles
    /// folder under application data.
    /// </summary>
    public class StyleFinder
    {
        private readonly List<StyleInfo> m_Styles = new List<StyleInfo>();

        public StyleFinder()
        {
            BuiltInStylesPath = StyleLocations.BuiltInStylesFolder;
        }

        public string BuiltInStylesPath { get; set; }

        public IList<StyleInfo> AllStyles
        {
            get { return m_Styles.AsReadOnly(); }
        }

        public void BuildStyleList()
        {
            m_Styles.Clear();
            AddStyles(BuiltInStylesPath, StyleCategory.BuiltIn);
            AddStyles(StyleLocations.UserStylesFolder, StyleCategory.User);
        }

        /// <exception cref="ArgumentOutOfRangeException">There is no style of that name.</exception>
        public StyleInfo FindStyleByName(string name)
        {
            foreach (StyleInfo style in m_Styles)
            {
                if (string.Equals(style.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return style;
                }
            }
            throw new ArgumentOutOfRangeException("name", name, "No style of this name was found.");
        }

        /// <summary>The style of the style sheet url; an empty style when url names none.</summary>
        /// <exception cref="ArgumentOutOfRangeException">No style has that style sheet.</exception>
        public StyleInfo FindStyleByUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return new StyleInfo(string.Empty, StyleCategory.BuiltIn);
            }
            foreach (StyleInfo style in m_Styles)
            {
                var fileStyle = style as FileAssociatedStyle;
                if (fileStyle != null && string.Equals(System.IO.Path.GetFullPath(fileStyle.Path), System.IO.Path.GetFullPath(url), StringComparison.Ordinal))
                {
                    return style;
                }
            }
            throw new ArgumentOutOfRangeException("url", url, "No style has this style sheet.");
        }

        private void AddStyles(string folder, StyleCategory category)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            string[] files = Directory.GetFiles(folder, "*.css");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                m_Styles.Add(new FileAssociatedStyle(System.IO.Path.GetFileNameWithoutExtension(file), category, file));
            }
        }
    }
}
