/*
 * Reads and edits a printer's machine-wide default settings kept in the registry. Construction
 * loads the Default DevMode blob and maps it onto a DEVMODE struct. It then exposes the color
 * mode, default paper size and available sizes as a PrinterSetting. SaveSetting writes changes
 * into both the struct and the raw blob and then stores them. CopyDefaultSettingToUser copies the
 * default blob into the current user's per-printer key.
 */
using CalneTia.Native.Printer;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CalneTia.Printer
{
	public class PrinterInfo
	{
		private const string PRINTERS = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
		private const string PRINTERS_USER = @"Printers\DevModePerUser";

		public bool IsValid { get; private set; }

		public PrinterSetting Setting { get; private set; }
		public string Name { get; private set; }

		public static PrinterInfo GetPrinter(string name)
		{
			return new PrinterInfo(name);
		}

		/// <summary>
		/// Returns an empty array when the Printers key is missing or cannot be read.
		/// </summary>
		public static string[] EnumPrinters()
		{
			try
			{
				using (RegistryKey printers = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRINTERS))
				{
					return printers.GetSubKeyNames();
				}
			}
			catch
			{
				return new string[0];
			}
		}

		/// <summary>
		/// Returns false if the printer's default DevMode cannot be read or the per-user key cannot
		/// be created or opened for writing.
		/// </summary>
		public static bool CopyDefaultSettingToUser(string name)
		{
			try
			{
				PrinterInfo info = GetPrinter(name);
				using (RegistryKey printersPerUser = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(PRINTERS_USER))
				{
					printersPerUser.SetValue(name, info._rawDevmode);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private IntPtr _printer = IntPtr.Zero;
		private byte[] _rawDevmode;
		private DEVMODE _devmode;

		/// <summary>
		/// Throws PrinterException when no Default DevMode can be read, so every instance returned
		/// holds both a raw blob and a parsed struct.
		/// </summary>
		private PrinterInfo(string name)
		{
			#region +Default Setting Info
			if (!_ReadDefaultDevmode(name))
			{
				throw new PrinterException("프린터 드라이버 재설치 요망");
			}

			// Pinning stops the array from moving while PtrToStructure copies out of it. The
			// struct is a copy, so the handle is freed at once.
			var hDevmode = GCHandle.Alloc(_rawDevmode, GCHandleType.Pinned);
			_devmode = (DEVMODE)Marshal.PtrToStructure(hDevmode.AddrOfPinnedObject(), typeof(DEVMODE));
			hDevmode.Free();
			#endregion
			#region +Get Basic Setting Information
			PrinterSetting setting = default(PrinterSetting);
			setting.ColorMode = this._devmode.dmColor;
			setting.DefaultSize = this._devmode.dmPaperSize;

			// When AvailablePapers cannot be read, the list holds only the default size. Otherwise
			// the default size is appended if it is missing, so AvailableSize always contains
			// DefaultSize.
			DMPAPER[] availableSizes = _GetAvailablePapers(name);
			if (availableSizes == null)
			{
				availableSizes = new DMPAPER[] { setting.DefaultSize };
			}
			else
			{
				var applicableSizes = new List<DMPAPER>(availableSizes);
				if (!applicableSizes.Contains(setting.DefaultSize))
				{
					applicableSizes.Add(setting.DefaultSize);
					availableSizes = applicableSizes.ToArray();
				}
			}
			setting.AvailableSize = availableSizes;
			#endregion

			this.Name = name;
			this.Setting = setting;
			this.IsValid = true;
		}

		bool _ReadDefaultDevmode(string name)
		{
			try
			{
				using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRINTERS + @"\" + name))
				{
					_rawDevmode = key.GetValue("Default DevMode") as byte[];
					if (_rawDevmode == null)
					{
						return false;
					}

				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		DMPAPER[] _GetAvailablePapers(string name)
		{
			try
			{
				using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRINTERS + @"\" + name))
				{
					byte[] rawBinary = key.GetValue("AvailablePapers") as byte[];
					// Each size takes two bytes, high byte first: 0x00,0x09 gives (0 << 8) | 9 =
					// 9. A trailing odd byte is dropped by the integer division, and a missing
					// value throws, so the method returns null.
					DMPAPER[] papers = new DMPAPER[rawBinary.Length / 2];
					for (int i = 0; i < papers.Length; i++)
					{
						papers[i] = (DMPAPER)(short)((rawBinary[i * 2] << 8) | rawBinary[i * 2 + 1]);
					}
					return papers;
				}
			}
			catch
			{
				return null;
			}
		}

		public void SaveSetting(PrinterSetting setting)
		{
			if (!IsValid)
			{
				throw new PrinterException("잘못된 프린터");
			}

			this._devmode.dmColor = setting.ColorMode;
			this._devmode.dmPaperSize = setting.DefaultSize;

			// The struct is marshaled into unmanaged memory and copied back out to get its bytes,
			// and the finally frees the buffer even if marshaling fails.
			int size = Marshal.SizeOf(this._devmode);
			byte[] newSetting = new byte[size];
			IntPtr buff = IntPtr.Zero;
			try
			{
				buff = Marshal.AllocHGlobal(size);
				Marshal.StructureToPtr(this._devmode, buff, false);
				Marshal.Copy(buff, newSetting, 0, size);
			}
			finally
			{
				Marshal.FreeHGlobal(buff);
			}
			// Only the first size bytes of the raw blob are overwritten, so any bytes after the
			// struct keep the values read from the registry.
			Array.Copy(newSetting, this._rawDevmode, size);

			try
			{
				using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PRINTERS + @"\" + this.Name, true))
				{
					// Sizes are encoded high byte first, matching how _GetAvailablePapers decodes
					// them: 9 becomes 0x00,0x09.
					byte[] availableSizes = new byte[setting.AvailableSize.Length * 2];
					for (int i = 0; i < setting.AvailableSize.Length; i++)
					{
						availableSizes[i * 2] = (byte)((short)setting.AvailableSize[i] >> 8);
						availableSizes[i * 2 + 1] = (byte)((short)setting.AvailableSize[i] & 0xFF);
					}
					key.SetValue("AvailablePapers", availableSizes);
					key.SetValue("Default DevMode", this._rawDevmode);
				}
			}
			catch (Exception err)
			{
				throw new PrinterException("설정 저장 실패 - " + err.Message);
			}
		}
	}
}
