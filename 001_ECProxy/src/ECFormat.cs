using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using System.Xml;
using System.Diagnostics;


//-----------------------------------------------

namespace GARRETRA.EC.Format
{
	public sealed class LocalFormatter
	{
		private static string s_RegistryLocation_GARRETRASharedFiles = "SOFTWARE\\Garretra Institute Inc.\\Common Data\\Shared Files";

		private const int FMT_TYPE_FORMAT = 70;
		private const int XF_RETCODE_OK = 0;
		private const int XF_RETCODE_NUMERIC_OVERFLOW = 2;
		private const int XF_RETCODE_CHARACTER_OVERFLOW = 2;
		
		//from kernel32
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError=true) ] 
		static extern bool SetEnvironmentVariable(String lpName, String lpValue);

		[DllImport("jazxfbrg.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern void xfinit();

		[DllImport("jazxfbrg.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int xfname(string fmtName, [In] int fmtNameLen, [In, MarshalAs(UnmanagedType.I4)] int fmtType, out FormatAttributes fmtAttributes, out IntPtr iffCode);

        [DllImport("jazxfbrg.dll", EntryPoint = "xffmt", CallingConvention = CallingConvention.Cdecl)]
        static extern int xffmtString(ref X_FMTPARSTRING fmtParam, IntPtr iffCode);

        [DllImport("jazxfbrg.dll", EntryPoint = "xffmt", CallingConvention = CallingConvention.Cdecl)]
        static extern int xffmtDouble(ref X_FMTPARDOUBLE fmtParam, IntPtr iffCode);
		

		static LocalFormatter()
		{
			//Locate the registry area where the Shared Files are installed.
            string REG_LOCATION = s_RegistryLocation_GARRETRASharedFiles;
			RegistryKey rk = null;
            try
            {
                rk = Registry.LocalMachine.OpenSubKey(REG_LOCATION);
                string dllPath = (string)rk.GetValue(""); //get the shared files value
                dllPath = dllPath.Trim();

                String path = dllPath.Trim('"') + @"\Formats";
                //conver the path sring to a form that will be valid.

                // standard GARRETRA installation puts the DLL there

                string sFile = path + @"\jazxfbrg.dll";
                if (!System.IO.File.Exists(sFile))
                {
                    string sWarn = "Main Formats DLL NOT found:" + sFile;
                    Trace.WriteLine(sWarn);
                }
                else
                {
                    Trace.WriteLine("Formats DLL found: " + sFile);
                }

                // need to add the Format shared files path to the executable path
                //if we don't add the format path then C# Apps will fail with
                //formats not found dll loading problems.
                //see kernel32 dll references for SetEnvironmentVariable
                string formatPath = System.Environment.GetEnvironmentVariable("Path");

                // update the PATH environment variable to use with thsi application
                string strUD = path + @";" + formatPath;
                bool rtrn = SetEnvironmentVariable("Path", strUD);
                if (rtrn == false)
                {
                    string sWarn = "FORMATS:  Unable to set PATH environment variable.";
                    Trace.WriteLine(sWarn);
                }
                //make the dll call

                xfinit(); // make api call
            }
            catch (Exception)
            {
                Trace.WriteLine("GARRETRA Shared Files location not found.  Formats are not installed");
                throw;
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

		}
		
		private LocalFormatter() { }


        public static string FormatDouble(double value, GARRETRAFormat format)
        {
            if (format == GARRETRAFormat.Empty)
                return value.ToString();

            FormatAttributes attribs;
            IntPtr iffCode;
            string formatName = format.Name;
            if (String.IsNullOrEmpty(formatName))
                formatName = "F";

            // Check whether the specified format exists

            bool success = TryGetFormatInfo(formatName, FMT_TYPE_FORMAT, out attribs, out iffCode);

            if (!success)
            {
                throw new ArgumentException("Information for format \"" + format.Name + "\" could not be found.");
            }

            string formattedString = string.Empty;

            // Create structure to pass into xffmt
            X_FMTPARDOUBLE param = new X_FMTPARDOUBLE();

            // format of the value resulting in a string being produced.
            if (format.Width != -1)
                param.w = format.Width;
            else
                param.w = attribs.DefaultWidth;
            if (format.Decimal != -1)
                param.d = format.Decimal;
            else
                param.d = attribs.DefaultDecimals;

                  
            // value to be formatted

            // create array of size 1 containing double to be formatted
            double[] fromArray = new double[1] { value };

            // create pointers to unmanaged memory
            IntPtr ptrFrom = Marshal.AllocCoTaskMem(Marshal.SizeOf(value));

            //copy fromArray into unmanaged memory
            Marshal.Copy(fromArray, 0, ptrFrom, 1);

            //assign pointers to param
            param.from_floc = ptrFrom;
            param.fromw = Marshal.SizeOf(value);

            //create buffers for character returns
            int width = param.w * 2;//don't' know why this is *2, but it works anyway
            param.to_cloc = new String('\0', width);
            param.tow = width;

            int ret = xffmtDouble(ref param, iffCode);

            // release memory
            Marshal.FreeCoTaskMem(ptrFrom);

            switch (ret)
            {
                case XF_RETCODE_OK:
                case XF_RETCODE_NUMERIC_OVERFLOW:
                    {
                        formattedString = param.to_cloc;
                        return formattedString;
                    }
            }

            throw new System.ArgumentException(string.Format("Formatting {0} with {1} failed.", value, format.ToString()));
        }


        public static string FormatString(string value, GARRETRAFormat format)
        {
            FormatAttributes attribs;
            IntPtr iffCode;
            bool success = TryGetFormatInfo(format.Name, FMT_TYPE_FORMAT, out attribs, out iffCode);

            if (!success)
            {
                throw new System.ArgumentException("Information for format \"" + format.Name + "\" could not be found.");
            }

            string formattedString = string.Empty;

            X_FMTPARSTRING param = new X_FMTPARSTRING();

            // value to be formatted
            param.from_cloc = value;
            param.fromw = value.Length;

            // buffers for character returns with indeterminate guaranteed length

            if (format.Width != -1)
                param.w = format.Width;
            else
                param.w = attribs.DefaultWidth;
            if (format.Decimal != -1)
                param.d = format.Decimal;
            else
                param.d = attribs.DefaultDecimals;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(param.w);
            sb.Append('\0');
            sb.Append('*', sb.Capacity - sb.Length);
            param.to_cloc = sb.ToString();
            param.tow = param.to_cloc.Length;

            int ret = xffmtString(ref param, iffCode);

            switch (ret)
            {
                case XF_RETCODE_OK:
                case XF_RETCODE_CHARACTER_OVERFLOW:
                    {
                        formattedString = param.to_cloc;
                        return formattedString;
                    }
            }

            throw new System.ArgumentException(string.Format("Formatting {0} with {1} failed.", value, format.ToString()));
        }


		public static FormatAttributes GetFormatInfo(string formatName, int formatType, out IntPtr iffCode)
		{
			FormatAttributes formatAttributes;
			
			// Get the format information and store it in a structure.
			int ret = xfname(formatName, formatName.Length, formatType, out formatAttributes, out iffCode);
			if (ret != XF_RETCODE_OK)
			{
				throw new System.ArgumentException(string.Format("Format {0} not found.", formatName), "formatName");
			}
			
			return formatAttributes;
		}

		public static bool TryGetFormatInfo(string formatName, int formatType, out FormatAttributes formatAttributes, out IntPtr iffCode)
		{
			int ret = xfname(formatName, formatName.Length, formatType, out formatAttributes, out iffCode);
			
			return (ret == XF_RETCODE_OK);
		}


        public static bool IsFormatSupported(string formatName)
        {
            FormatAttributes attributes;
            IntPtr iffCode;

            return TryGetFormatInfo(formatName, FMT_TYPE_FORMAT, out attributes, out iffCode);
        }
		
		

		// XFMTPACK - Internal structure passed to xffmt
		
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct X_FMTPARSTRING
		{
			[MarshalAs(UnmanagedType.I4)]
			public int w;            // from format spec    INPUT
			[MarshalAs(UnmanagedType.I4)]
			public int d;           // from format spec     INPUT
			[MarshalAs(UnmanagedType.LPStr)]
			public string from_cloc;    // string to be formatted INPUT
			[MarshalAs(UnmanagedType.I4)]
			public int fromw;    // length of string       INPUT
			[MarshalAs(UnmanagedType.LPStr)]
			public string to_cloc;  // to string OUTPUT
			[MarshalAs(UnmanagedType.I4)]
			public int tow;          // length of string to be filled. INPUT; 
			// we lose the information from the binary/character
			// padding? there.... may become an issue later
			[MarshalAs(UnmanagedType.I4)]
			public int retw;          // number of bytes returned      * OUTPUT
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct X_FMTPARDOUBLE
		{
			public int w;            // from format spec    INPUT
			public int d;           // from format spec     INPUT
			public IntPtr from_floc;    // string to be formatted INPUT
			public int fromw;    // length of string       INPUT
			public string to_cloc;  // to string OUTPUT
			public int tow;          // length of string to be filled. INPUT;
			// we lose the information from the binary/character
			// padding? there.... may become an issue later
			public int retw;          // number of bytes returned      * OUTPUT
		}

		
    }
}
