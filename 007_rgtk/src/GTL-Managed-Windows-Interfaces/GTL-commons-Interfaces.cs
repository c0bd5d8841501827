/*
 * Declares the shared enums, an event callback delegate and four interfaces that the commons layer
 * uses for styling attributes, data columns, aggregation and input gestures. Attribute bundles
 * hold typed overrides keyed by AttributeNames, and IAttributeBundleTarget lets a rule target
 * carry a bundle plus string definitions. IColumn exposes one variable's rows as number or string
 * lists with formatted and missing-value views, and IAggregator folds values into counts, sums,
 * extremes and statistics. Most enums here use implicit numbering from zero, so their declaration
 * order fixes their integer values.
 */
using System.Collections.Generic;

namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Implicitly numbered from zero in declaration order, so inserting a name anywhere but the end
    /// shifts the integer value of every later member; INVALID is the final member.
    /// </summary>
    public enum AttributeNames
    {
        ALT_COLOR, ALT_TEXT_COLOR, ALT_ROW_COLOR, BACKGROUND_COLOR, BACKGROUND_TRANSPARENCY, BORDER_COLOR, BORDER_STYLE, BORDER_WIDTH, ARROW_COLOR, SELECTED_BACKGROUND_COLOR, SELECTED_COLOR, ROW_COLOR, WIDTH, CAP_STYLE, COLOR, CONNECT, DATA_SKIN, KPI_SKIN, DISPLAY_OPTS, FILL_COLOR, FILL_GRADIENT_END_COLOR, FILL_GRADIENT_START_COLOR, FILL_GRADIENT_NEUTRAL_COLOR, FILL_SIZE, FILL_TYPE, FONT_SIZE, FONT_FAMILY, FONT_STYLE, FONT_WEIGHT, FRAME_BORDER, INLAID_TICK_COLOR, HIGHLIGHT_COLOR, LINE_COLOR, LINE_THICKNESS, LINE_STYLE, HORIZONTAL_LINE_STYLE, VERTICAL_LINE_STYLE, MARKER_COLOR, MARKER_SIZE, MARKER_SYMBOL, SHADOW_COLOR, TEXT_ALIGNMENT, TEXT_COLOR, TEXT_DECORATION, WRAP_TEXT, THEME, TICK_WIDTH, TICK_DISPLAY, FILL_FILE, TRANSPARENCY, IMAGE_FIT_STYLE, FILL_GRADIENT_TRANSPARENCY, X_OFFSET, Y_OFFSET, HORIZONTAL_POSITION, VERTICAL_POSITION, BUTTON_TYPE, LINE_INTERPOLATION, INVALID
    }
}
namespace GTL_commons_Interfaces
{
    public enum AttributePriority
    {
        AUTO, NONE, COLOR
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// These kinds line up with the typed accessor pairs on IAttributeBundle: unsigned, dimension,
    /// float, bool and string, plus UNKNOWN.
    /// </summary>
    public enum AttributeType
    {
        UINT, DIMENSION, FLOAT, BOOLEAN, STRING, UNKNOWN
    }
}
namespace GTL_commons_Interfaces
{
    public enum AxisDimension
    {
        NONE,
        ROW,
        COLUMN,
        PAGE
    }
}
namespace GTL_commons_Interfaces
{
    public enum AxisTickDisplay : int
    {
        INSIDE, OUTSIDE, ACROSS
    }
}
namespace GTL_commons_Interfaces
{
    public enum BorderStyle
    {
        NONE, SOLID
    }
}
namespace GTL_commons_Interfaces
{
    public enum BoxCapStyle
    {
        SERIF,
        LINE,
        BRACKET
    }
}
namespace GTL_commons_Interfaces
{
    public enum BoxConnect
    {
        MEAN,
        MEDIAN,
        Q1,
        Q3,
        MIN,
        MAX
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Values are pinned explicitly from 0 to 4, so they stay the same even if members are
    /// reordered.
    /// </summary>
    public enum BuiltInStyles
    {
        NONE = 0,
        DARK = 1,
        LIGHT = 2,
        DARK_2 = 3,
        RAVEN = 4
    }
}
namespace GTL_commons_Interfaces
{
    public enum ButtonType : int
    {
        DOT, LINK, BUTTON
    }
}
namespace GTL_commons_Interfaces
{
    public enum DataLevel
    {
        CONTINUOUS, ORDINAL, UNDEFINED
    }
}
namespace GTL_commons_Interfaces
{
    public enum DataSkin
    {
        NONE, PRESSED, SHEEN, CRISP, GLOSS, MATTE, FLAT
    }
}
namespace GTL_commons_Interfaces
{
    public enum DataTreeNodeCellType
    {
        MEASURE, CLASSIFICATION, SUBTOTAL, TOTAL
    }
}
namespace GTL_commons_Interfaces
{
    public enum DataType
    {
        NUMBER,
        STRING,
        UNDEFINED
    }
}
namespace GTL_commons_Interfaces
{
    public enum DataUsage
    {
        CATEGORICAL, QUANTITATIVE, UNSPECIFIED
    }
}
namespace GTL_commons_Interfaces
{
    public enum DimensionUnit
    {
        PIXELS,
        PERCENTAGE,
        POINTS,
        INCHES
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Signature for handlers that receive a single IPortableEvent.
    /// </summary>
    public delegate void EventCallbackDelegate(IPortableEvent e);
}
namespace GTL_commons_Interfaces
{
    public enum FontStyle
    {
        NORMAL,
        ITALIC
    }
}
namespace GTL_commons_Interfaces
{
    public enum FontWeight
    {
        NORMAL,
        BOLD
    }
}
namespace GTL_commons_Interfaces
{
    public enum GestureRecognizerState
    {
        POSSIBLE,
        BEGAN,
        CHANGED,
        ENDED,
        CANCELLED,
        FAILED
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Each member other than NONE, ALL and TAP is a distinct single bit, so recognizers can be
    /// combined with the | operator and tested with &amp;.
    /// </summary>
    public enum GestureRecognizerType
    {
        NONE = 0,
        SINGLETAPSINGLETOUCH = 1 << 0,
        DOUBLETAPSINGLETOUCH = 1 << 1,
        /// <summary>
        /// Declaration order differs from bit order here: this member uses bit 5 (32) while PAN
        /// below uses bit 2 (4).
        /// </summary>
        SINGLETAPDOUBLETOUCH = 1 << 5,
        PAN = 1 << 2,
        PINCH = 1 << 3,
        LONGPRESS = 1 << 4,
        LONGPRESSDOUBLETOUCH = 1 << 6,
        LONGPRESSTRIPLETOUCH = 1 << 7,
        PRERECOGNIZEDTOUCHES = 1 << 8,
        POINTERHOVER = 1 << 9,
        /// <summary>
        /// (1 &lt;&lt; 10) - 1 = 1023, which sets bits 0 through 9 and so covers every single-bit
        /// member declared above.
        /// </summary>
        ALL = (1 << 10) - 1,
        /// <summary>
        /// Combines bits 0, 1 and 5, giving 1 + 2 + 32 = 35.
        /// </summary>
        TAP = SINGLETAPSINGLETOUCH | DOUBLETAPSINGLETOUCH | SINGLETAPDOUBLETOUCH
    }
}
namespace GTL_commons_Interfaces
{
    public enum HVLineStyle
    {
        NONE, SOLID
    }
}
namespace GTL_commons_Interfaces
{
    public enum HorizontalPosition : int
    {
        LEFT, CENTER, RIGHT
    }
}
namespace GTL_commons_Interfaces
{
    public enum HttpVerb
    {
        HTTP_GET,
        HTTP_POST,
        HTTP_PUT,
        HTTP_DELETE,
        HTTP_PATCH,
        HTTP_HEAD,
        HTTP_OPTIONS
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Accumulates input through three aggregate overloads, one for numbers, one for strings with
    /// an int index, and one that merges another aggregator, then reports results through the
    /// getters.
    /// </summary>
    public interface IAggregator
    {
        void cleanup();
        void aggregate(double value, uint count, uint missingCount);
        void aggregate(string value, int valueIndex, uint count, uint missingCount);
        void aggregate(IAggregator aggregator);

        double getCount();
        double getMissingCount();
        IDataValue getFirst();
        double getSum();
        double getMin();
        double getMax();
        string getStringValue();
        /// <summary>
        /// Takes the statistic to compute plus a reference value, which the parameter name ties to
        /// statistics expressed as a percentage.
        /// </summary>
        double getNumericValue(StatisticType statistic, double referenceValueForPercentageCalculation);
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Typed store of attribute values keyed by AttributeNames; every getter takes a fallback
    /// default, and setParent links one bundle to another.
    /// </summary>
    public interface IAttributeBundle : IEventDispatcher
    {
        int getId();
        void setParent(IAttributeBundle bundle);
        AttributeType getAttributeTypeForAttributeName(AttributeNames name);
        bool isAttributeNameAColorType(AttributeNames name);
        void clear();
        int getNumberOfOverrides();

        void setAttributesOnAttributeBundle(IAttributeBundle name);

        bool hasOverrideForAttributeName(AttributeNames name);
        uint getUnsignedAttribute(AttributeNames attribute, uint defaultValue);
        void setUnsignedAttribute(AttributeNames attribute, int value);
        bool getBoolAttribute(AttributeNames attribute, bool defaultValue);
        void setBoolAttribute(AttributeNames attribute, bool value);
        float getFloatAttribute(AttributeNames attribute, float defaultValue);
        void setFloatAttribute(AttributeNames attribute, float value);
        string getStringAttribute(AttributeNames attribute, string defaultValue);
        void setStringAttribute(AttributeNames attribute, string value);
        IDimension getDimensionAttribute(AttributeNames attribute, IDimension defaultValue);
        void setDimensionAttribute(AttributeNames attribute, IDimension value);
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Rule target that carries an attribute bundle plus string definitions keyed by name, listed
    /// through getDefinitionKeys and removed together by removeAllDefinitions.
    /// </summary>
    public interface IAttributeBundleTarget : IRuleTarget
    {
        IAttributeBundle getAttributeBundle();
        void setAttributeBundle(IAttributeBundle attributeBundle);

        bool hasDefinitions();
        List<string> getDefinitionKeys();
        string getDefinition(string key);
        void addDefinition(string key, string value);
        void removeAllDefinitions();
    }
}
namespace GTL_commons_Interfaces
{
    /// <summary>
    /// Row data held as number and string lists with a settable row count and DataLevel, read by
    /// uint row index, with formatted values, a total and missing-value indices.
    /// </summary>
    public interface IColumn : IVariable
    {
        List<double> getNumbers();
        void setNumbers(List<double> numbers);
        List<string> getStrings();
        void setStrings(List<string> strings);
        DataLevel getDataLevel();
        void setDataLevel(DataLevel dataLevel);
        uint getNumberOfRows();
        void setNumberOfRows(uint numberOfRows);
        List<string> getFormattedValues();
        /// <summary>
        /// Both lists hold uint row indices, the same index type the per-row getters below take.
        /// </summary>
        List<uint> getUniqueFormattedValueIndices();
        List<uint> getMissingValueIndices();
        bool containsMissing();
        double getNumberAtIndex(uint index);
        string getStringAtIndex(uint index);
        double getMinimumNumber();
        double getMaximumNumber();
        string getFormattedValueAtIndex(uint index, bool shouldCache);

        double getTotal();
        string getFormattedTotal();

        IDataValue getDataValueAtIndex(uint index, bool shouldCacheFormattedValue);
        /// <summary>
        /// Indices arrive in a SortedSet, so they come in ascending order with no duplicates.
        /// </summary>
        List<IDataValue> getDataValuesAtIndices(SortedSet<uint> indices, bool shouldCacheFormattedValues);
    }
}
