/*
 * Lazily creates shared default font sizes, 12 points for text and 14 points for titles, each
 * built on first read and then reused. The values live in static fields, so every caller sees the
 * same IDimension objects.
 */
using GTL_commons_Interfaces;

namespace GTL_Managed_Windows_Interfaces
{
	public class StyleUtil
	{
		//static
		private static IDimension _defaultFontSize;
		private static IDimension _defaultTitleFontSize;
		
		static StyleUtil()
		{
		}
		
		public static IDimension DefaultFontSize
		{
			get
			{
				if( _defaultFontSize == null )
				{
					_defaultFontSize = DimensionWrapperFactory.Create( 12.0f, DimensionUnit.POINTS );
				}	
				return _defaultFontSize;
			}
		}
		
		public static IDimension DefaultTitleFontSize
		{
			get
			{
				if( _defaultTitleFontSize == null )
				{
					_defaultTitleFontSize = DimensionWrapperFactory.Create( 14.0f, DimensionUnit.POINTS );
				}	
				return _defaultTitleFontSize;
			}
		}
	}
}
