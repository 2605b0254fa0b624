using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

using CalneTia.Printer;
using CalneTia.Native.Printer;
using CalneTia.Settings;
using CalneTia.UI.Extensions;

using Microsoft.Win32;

namespace CalneTia.UI.Windows.Setting {
	/// <summary>
	/// <see cref="SettingWindow"/>에서 표시되는 데이터를 관리합니다.
	/// </summary>
	public class SettingViewModel : INotifyPropertyChanged {
		private SettingModel model;
		private SettingWindow settingWindow;

		public event PropertyChangedEventHandler PropertyChanged;

		protected bool setNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "") {
			return this.SetNotify(PropertyChanged, ref field, value, propertyName);
		}

		/// <summary>
		/// 설치된 프린터 정보의 컬렉션을 얻습니다.
		/// </summary>
		public ObservableCollection<PrinterInfo> PrinterInfoCollection { get; private set; }

		/// <summary>
		/// 클라이언트 정보의 컬렉션을 얻습니다.
		/// </summary>
		public ObservableCollection<ClientInfo> ClientInfoCollection { get; private set; }
		private ClientInfo selectedClientInfo;

		/// <summary>
		/// 현재 선택된 클라이언트 정보를 얻거나 설정합니다.
		/// </summary>
		public ClientInfo SelectedClientInfo {
			get { return selectedClientInfo; }
			set { setNotify(ref selectedClientInfo, value, "SelectedClientInfo"); }
		}
		private readonly ClientInfo hintClientInfo;

		/// <summary>
		/// 설치 가능한 프린터에 대한 정보의 컬렉션을 얻습니다.
		/// </summary>
		public ObservableCollection<InstallablePrinter> InstallablePrinterCollection { get; private set; }
		private InstallablePrinter selectedInstallablePrinter;

		/// <summary>
		/// 현재 선택된 설치 가능한 프린터 정보를 얻거나 설정합니다.
		/// </summary>
		public InstallablePrinter SelectedInstallablePrinter {
			get { return selectedInstallablePrinter; }
			set { setNotify(ref selectedInstallablePrinter, value, "SelectedInstallablePrinter"); }
		}
		private readonly InstallablePrinter hintInstallablePrinter;

		/// <summary>
		/// 로그아웃 시 저장되지 않은 프린터들을 완전히 제거할지 여부를 얻거나 설정합니다.
		/// </summary>
		public bool UninstallNotStoredPrinters {
			get { return uninstallNotStoredPrinters; }
			set { setNotify(ref uninstallNotStoredPrinters, value, "UninstallNotStoredPrinters"); }
		}
		private bool uninstallNotStoredPrinters;

		/// <summary>
		/// 바탕화면 배경화면 변경 여부를 얻거나 설정합니다.
		/// </summary>
		public bool Wallpaper {
			get { return wallpaper; }
			set {
				setNotify(ref wallpaper, value, "Wallpaper");
				// Writes straight into ClientSettings.Default. Storing those settings happens
				// outside this class.
				ClientSettings.Default.Wallpaper = wallpaper;
			}
		}
		private bool wallpaper = ClientSettings.Default.Wallpaper;

		/// <summary>
		/// 바탕화면 바로가기 아이콘 생성 여부를 얻거나 설정합니다.
		/// </summary>
		public bool Shortcut {
			get { return shortcut; }
			set {
				setNotify(ref shortcut, value, "Shortcut");
				ClientSettings.Default.Shortcut = shortcut;
			}
		}
		private bool shortcut = ClientSettings.Default.Shortcut;

		/// <summary>
		/// 스풀 딜리버리를 자동 실행할지 여부를 얻거나 설정합니다.
		/// </summary>
		public bool Delayed {
			get { return ClientSettings.Default.Delayed; }
			set { ClientSettings.Default.Delayed = value; }
		}

		/// <summary>
		/// 스풀 딜리버리 서버의 IP를 얻거나 설정합니다.
		/// </summary>
		public string SpoolServerIp {
			get { return ClientSettings.Default.SpoolServerIp; }
			set { ClientSettings.Default.SpoolServerIp = value; }
		}

		/// <summary>
		/// 스풀 딜리버리 서버의 포트를 얻거나 설정합니다.
		/// </summary>
		public int SpoolServerPort {
			get { return ClientSettings.Default.SpoolServerPort; }
			set { ClientSettings.Default.SpoolServerPort = value; }
		}

		/// <summary>
		/// 현재 PC가 i-TASA에 설치 및 등록되었는지 여부를 얻습니다.
		/// </summary>
		public bool IsItasa { get; private set; }
		private bool isInstallable = true;

		/// <summary>
		/// 설치된 프린터 정보를 표시하는 <see cref="SettingViewModel"/>을 초기화합니다.
		/// </summary>
		public SettingViewModel(SettingWindow settingWindow) {
			this.model = new SettingModel();
			this.PrinterInfoCollection = new ObservableCollection<PrinterInfo>();
			this.ClientInfoCollection = new ObservableCollection<ClientInfo>();
			this.InstallablePrinterCollection = new ObservableCollection<InstallablePrinter>();
			// The prompt is put in the University slot so that ToString shows it. The null parts
			// add nothing beyond the separating spaces.
			this.hintClientInfo = new ClientInfo(0, null, "PC가 위치한 장소를 선택해주세요.", null, null, null);
			this.hintInstallablePrinter = new InstallablePrinter() { Name = "설치할 프린터를 선택해주세요." };
			loadPrinters();
			this.settingWindow = settingWindow;
		}

		#region Load Server & local Settings
		private void loadPrinters() {
			List<PrinterInfo> printerList = this.model.GetInstalledPrinterList();
			this.PrinterInfoCollection.Clear();
			foreach (var printer in printerList)
				this.PrinterInfoCollection.Add(printer);
			loadAllPrinterSettings();
		}
		private void loadClients() {
			string message;
			// Sorted by the display text, in University, Building, Room, ClientName order.
			var clientList = model.GetClientList(out message).OrderBy(client => client.ToString());
			this.ClientInfoCollection.Clear();
			// The hint goes first. When no client ID is saved, index 0 selects the hint.
			this.ClientInfoCollection.Add(hintClientInfo);
			foreach (var client in clientList)
				this.ClientInfoCollection.Add(client);
			try {
				int clientId;
				// First throws when the saved ID is not in the list. The empty catch then leaves
				// the selection as it was.
				if (int.TryParse(ClientSettings.Default.ClientID, out clientId))
					this.SelectedClientInfo = this.ClientInfoCollection.First(info => info.ClientID == clientId);
				else if (this.ClientInfoCollection.Count > 0)
					this.SelectedClientInfo = this.ClientInfoCollection[0];
			} catch { }
		}
		private async Task loadInstallablePrinters(int clientID) {
			var installablePrinters = await model.GetInstallablePrinterList(clientID);
			this.InstallablePrinterCollection.Clear();
			this.InstallablePrinterCollection.Add(this.hintInstallablePrinter);
			// Reset to the hint before the real entries are added, so a selection from an earlier
			// client is not kept.
			this.SelectedInstallablePrinter = this.InstallablePrinterCollection[0];
			foreach (var installablePrinter in installablePrinters)
				this.InstallablePrinterCollection.Add(installablePrinter);
		}
		public async Task InstallPrinter() {
			try {
				// The hint row is only a prompt and is never installed.
				if (isInstallable && this.SelectedInstallablePrinter != hintInstallablePrinter) {
					// Blocks a second install while the first one is awaited. Pressing again in
					// the meantime does nothing.
					isInstallable = false;
					bool result = await model.InstallPrinter(this.selectedInstallablePrinter, this.GetDefaultName());
					if (result) {
						// Save comes before reload, because loadPrinters rebuilds the rows from
						// the system and would discard edits not yet saved.
						saveAllPrinterSettings();
						loadPrinters();
						ShowMessage("프린터 설치가 성공적으로 완료되었습니다.");
					} else
						ShowMessage("프린터 설치에 실패하였습니다. 다시 시도해 주십시오.");
					isInstallable = true;
				}
			} catch (Exception ex) {
				isInstallable = true;
				ShowMessage(ex.ToString());
			}
		}
		public string GetDefaultName() {
			if(!this.IsItasa)
				return "Add2Paper Printer";
			else
				return "i-TASA5.0 Printer";
		}
		public async Task SetClientIDAsync() {
			try {
				// Picking the hint or nothing does not change the saved client ID.
				if (this.SelectedClientInfo != hintClientInfo && this.SelectedClientInfo != null) {
					ClientSettings.Default.ClientID = this.SelectedClientInfo.ClientID.ToString();
					await loadInstallablePrinters(this.SelectedClientInfo.ClientID);

					// GetDefaultName depends on this result, so it must be set before an install
					// uses the name.
					this.IsItasa = await this.model.CheckItasa();
				}
			} catch (Exception ex) {
				ShowMessage(ex.ToString());
			}
		}

		/// <summary>
		/// 프린터 설정 중 devmode만 설정합니다.
		/// </summary>
		private void savePrinterDevmodeSettings() {
			foreach (PrinterInfo printer in this.PrinterInfoCollection) {
				try {
					CalneTia.Printer.PrinterInfo printerInfo = CalneTia.Printer.PrinterInfo.GetPrinter(printer.Name);
					PrinterSetting printerSetting = printerInfo.Setting;
					printerSetting.ColorMode = printer.ColorMode;
					// Default preference is A4, then A3, then B4. For example, with A3 and B4
					// ticked the default is A3 and the list is [A3, B4]. With nothing ticked the
					// default is B4 and the list is empty.
					printerSetting.DefaultSize = printer.AvailA4 ? DMPAPER.A4 : printer.AvailA3 ? DMPAPER.A3 : DMPAPER.B4;
					var sizes = new List<DMPAPER>();
					if (printer.AvailA3)
						sizes.Add(DMPAPER.A3);
					if (printer.AvailA4)
						sizes.Add(DMPAPER.A4);
					if(printer.AvailB4)
						sizes.Add(DMPAPER.B4);
					printerSetting.AvailableSize = sizes.ToArray();
					printerInfo.SaveSetting(printerSetting);
				} catch (PrinterException pex) {
					ShowMessage(pex.ToString());
				} catch (Exception ex) {
					ShowMessage(ex.ToString());
				}
			}
		}
		/// <summary>
		/// 프린터 설정 중 무료 설정만 저장합니다.
		/// </summary>
		private void savePrinterFreeSettings() {
			// Drivers are registered, not printer names. Ticking one printer marks every printer
			// sharing its driver when loaded back.
			var freePrinters = this.PrinterInfoCollection.Where(info => info.IsFree).Select(info => { return info.Driver; });
			this.model.RegisterFreePrinterList(freePrinters);
		}
		/// <summary>
		/// 프린터 설정 중 종료/로그아웃 시 복원 설정만 저장합니다.
		/// </summary>
		private void savePrinterRestoreSettings() {
			// The whole restore tree is wiped and rebuilt, so a printer that is unticked since the
			// last save does not stay stored.
			Registry.LocalMachine.DeleteSubKeyTree(PrinterManagement.RESTORE);
			Registry.LocalMachine.CreateSubKey(PrinterManagement.RESTORE).Close();
			// Written as 1 or 0 and read back through Convert.ToBoolean when loading, so any
			// non-zero value counts as true.
			using (var storedPrinters = Registry.LocalMachine.CreateSubKey(PrinterManagement.STORED_PRINTERS))
				storedPrinters.SetValue("Option", this.UninstallNotStoredPrinters ? 1 : 0);
			Registry.LocalMachine.CreateSubKey(PortManagement.STORED_PORTS).Close();
			var printerList = PrinterManagement.GetPrinterList();
			// Keeps only printers whose matching row has StoreSetting ticked. A printer with no
			// row gives null, which is not true, so it is dropped too. SingleOrDefault throws if
			// two rows share a name.
			printerList.RemoveAll(printer => this.PrinterInfoCollection.SingleOrDefault(info => info.Name == printer.Name)?.StoreSetting != true);
			printerList.ForEach(printer => printer.Store());
			var portList = PortManagement.GetPortList();
			// Must run after the printer filter above, because it keeps only ports used by a
			// printer that is being stored. Ports of unstored printers are not written back.
			portList.RemoveAll(port => !printerList.Exists(printer => printer.PortName == port.Name));
			portList.ForEach(port => port.Store());
		}
		/// <summary>
		/// 프린터 설정을 저장합니다.
		/// </summary>
		private void saveAllPrinterSettings() {
			savePrinterDevmodeSettings();
			savePrinterFreeSettings();
			savePrinterRestoreSettings();
		}

		/// <summary>
		/// 프린터의 설정을 모두 불러옵니다.
		/// </summary>
		private void loadAllPrinterSettings() {
			loadPrinterDevmodeSettings();
			loadPrinterFreeSettings();
			loadPrinterRestoreSettings();
		}
		/// <summary>
		/// 프린터의 무료 설정 여부를 불러옵니다.
		/// </summary>
		private void loadPrinterFreeSettings() {
			foreach (var info in this.PrinterInfoCollection)
				info.IsFree = this.model.CheckFreePrinter(info.Driver);
		}
		/// <summary>
		/// 프린터의 devmode 설정을 불러옵니다.
		/// </summary>
		private void loadPrinterDevmodeSettings() {
			foreach (PrinterInfo printer in this.PrinterInfoCollection) {
				try {
					PrinterSetting printerSetting = CalneTia.Printer.PrinterInfo.GetPrinter(printer.Name).Setting;
					printer.ColorMode = printerSetting.ColorMode;
					// All three flags are cleared first, so a size no longer in the driver setting
					// does not stay ticked. Sizes other than A3, A4 and B4 are ignored.
					printer.AvailA3 = printer.AvailA4 = printer.AvailB4 = false;
					foreach (DMPAPER size in printerSetting.AvailableSize) {
						switch (size) {
							case DMPAPER.A3: printer.AvailA3 = true; break;
							case DMPAPER.A4: printer.AvailA4 = true; break;
							case DMPAPER.B4: printer.AvailB4 = true; break;
						}
					}
				} catch (PrinterException pex) {
					ShowMessage(pex.ToString());
				} catch (Exception ex) {
					ShowMessage(ex.ToString());
				}
			}
		}
		/// <summary>
		/// 프린터의 종료/로그아웃 시 복원 설정 여부를 불러옵니다.
		/// </summary>
		private void loadPrinterRestoreSettings() {
			using var printerInfoKey = Registry.LocalMachine.CreateSubKey(PrinterManagement.STORED_PRINTERS);
			// When the value is missing, GetValue returns null and the option reads as false.
			this.UninstallNotStoredPrinters = Convert.ToBoolean(printerInfoKey.GetValue("Option"));
			// Stored printers are kept as subkeys named after the printer, a backslash kept as a
			// comma. This pass only turns flags on.
			var printers = printerInfoKey.GetSubKeyNames();
			foreach (var printer in this.PrinterInfoCollection)
				if (printers.Contains(printer.Name.Replace('\\', ',')))
					printer.StoreSetting = true;
		}
		#endregion

		#region Update Printer Informations
		public async Task RemovePrinter(PrinterInfo info) {
			if (ShowYesNoMessage("정말 삭제하시겠습니까?", "삭제"))
				if (await model.RemovePrinter(info.Name)) {
					ShowMessage("프린터 삭제가 정상적으로 완료되었습니다.");
					// The row is removed only after the model reports a successful removal.
					this.PrinterInfoCollection.Remove(info);
				}
		}
		public void RenamePrinter(PrinterInfo info, string newName) {
			string errorMessage;
			if (model.RenamePrinter(info.Name, newName, out errorMessage)) {
				// The row keeps its old name unless the model accepts the rename.
				info.Name = newName;
			} else
				ShowMessage(errorMessage);
		}
		#endregion

		#region PrinterInfo
		/// <summary>
		/// 설치된 프린터 정보를 표시하는 클래스입니다.
		/// </summary>
		public class PrinterInfo : INotifyPropertyChanged {
			/// <summary>
			/// 현재 프린터의 이름을 얻거나 설정합니다.
			/// </summary>
			public string Name {
				get { return this.name; }
				set { setNotify(ref name, value, "Name"); }
			}
			private string name;

			/// <summary>
			/// 현재 프린터 드라이버의 이름을 얻거나 설정합니다.
			/// </summary>
			public string Driver { get; set; }

			/// <summary>
			/// 현재 프린터의 기본 색상 설정을 얻거나 설정합니다.
			/// </summary>
			public DMCOLOR ColorMode {
				get { return this.colorMode; }
				set {
					colorMode = value;
					// Notifies the three radio-bound flags rather than ColorMode itself, since the
					// view binds to those.
					this.NotifyPropertyChanged(PropertyChanged, "IsAuto");
					this.NotifyPropertyChanged(PropertyChanged, "IsMono");
					this.NotifyPropertyChanged(PropertyChanged, "IsColor");
				}
			}
			private DMCOLOR colorMode;

			/// <summary>
			/// 현재 프린터의 색상 설정이 Auto인지 여부를 얻거나 설정합니다.
			/// </summary>
			public bool IsAuto {
				get { return this.ColorMode == DMCOLOR.Auto; }
				// A false write is ignored. When a radio button is unchecked because another one
				// was checked, the mode is not cleared.
				set { if (value) this.ColorMode = DMCOLOR.Auto; }
			}

			/// <summary>
			/// 현재 프린터의 색상 설정이 Mono인지 여부를 얻거나 설정합니다.
			/// </summary>
			public bool IsMono {
				get { return this.ColorMode == DMCOLOR.Monochrome; }
				set { if (value) this.ColorMode = DMCOLOR.Monochrome; }
			}

			/// <summary>
			/// 현재 프린터의 색상 설정이 Color인지 여부를 얻거나 설정합니다.
			/// </summary>
			public bool IsColor {
				get { return this.ColorMode == DMCOLOR.Color; }
				set { if (value) this.ColorMode = DMCOLOR.Color; }
			}
			/// <summary>
			/// 현재 프린터의 A3 지원 여부를 얻거나 설정합니다.
			/// </summary>
			public bool AvailA3 {
				get { return this.availA3; }
				set { setNotify(ref availA3, value, "AvailA3"); }
			}
			private bool availA3;

			/// <summary>
			/// 현재 프린터의 A4 지원 여부를 얻거나 설정합니다.
			/// </summary>
			public bool AvailA4 {
				get { return this.availA4; }
				set { setNotify(ref availA4, value, "AvailA4"); }
			}
			private bool availA4;

			/// <summary>
			/// 현재 프린터의 B4 지원 여부를 얻거나 설정합니다.
			/// </summary>
			public bool AvailB4 {
				get { return this.availB4; }
				set { setNotify(ref availB4, value, "AvailB4"); }
			}
			private bool availB4;

			/// <summary>
			/// 현재 프린터의 종료/로그아웃 시 복원 설정 여부를 얻거나 설정합니다.
			/// </summary>
			public bool StoreSetting {
				get { return this.storeSetting; }
				set { setNotify(ref storeSetting, value, "StoreSetting"); }
			}
			private bool storeSetting;

			/// <summary>
			/// 현재 프린터의 s-print 개별과금 무료 설정 여부를 얻거나 설정합니다.
			/// </summary>
			public bool IsFree {
				get { return this.isFree; }
				set { setNotify(ref isFree, value, "IsFree"); }
			}
			private bool isFree;

			/// <summary>
			/// 주어진 프린터 설정 정보에 대한 <see cref="PrinterInfo"/>를 초기화합니다.
			/// </summary>
			public PrinterInfo(string name, string driver) {
				this.Name = name;
				this.Driver = driver;
			}

			protected bool setNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "") {
				return this.SetNotify(PropertyChanged, ref field, value, propertyName);
			}
			public event PropertyChangedEventHandler PropertyChanged;
		}
		#endregion

		#region ClientInfo
		public class ClientInfo {
			/// <summary>
			/// 현재 클라이언트의 ID를 얻거나 설정합니다.
			/// </summary>
			public int ClientID { get; set; }

			/// <summary>
			/// 현재 클라이언트의 관리자의 이름을 얻거나 설정합니다.
			/// </summary>
			public string ManagerName { get; set; }

			/// <summary>
			/// 현재 클라이언트의 대학 이름을 얻거나 설정합니다.
			/// </summary>
			public string University { get; set; }

			/// <summary>
			/// 현재 클라이언트의 건물 이름을 얻거나 설정합니다.
			/// </summary>
			public string Building { get; set; }

			/// <summary>
			/// 현재 클라이언트의 방 이름을 얻거나 설정합니다.
			/// </summary>
			public string Room { get; set; }

			/// <summary>
			/// 현재 클라이언트의 장치 식별 명칭을 얻거나 설정합니다.
			/// </summary>
			public string ClientName { get; set; }

			/// <summary>
			/// 현재 클라이언트의 정보를 표시하는 <see cref="ClientInfo"/>를 초기화합니다.
			/// </summary>
			public ClientInfo(int clientID, string managerName, string university, string building, string room, string clientName) {
				this.ClientID = clientID;
				this.ManagerName = managerName;
				this.University = university;
				this.Building = building;
				this.Room = room;
				this.ClientName = clientName;
			}

			public override string ToString() {
				// Used both as the list text and as the sort key.
				return this.University + " " + this.Building + " " + this.Room + " " + this.ClientName;
			}
		}
		#endregion

		#region InstallablePrinter
		public class InstallablePrinter {
			/// <summary>
			/// 현재 프린터의 이름을 얻거나 설정합니다.
			/// </summary>
			[Newtonsoft.Json.JsonProperty(PropertyName ="printer_name")]
			public string Name { get; set; }

			/// <summary>
			/// 현재 프린터 드라이버의 URL을 얻거나 설정합니다.
			/// </summary>
			[Newtonsoft.Json.JsonProperty(PropertyName = "driver_url")]
			public string DriverUrl { get; set; }

			/// <summary>
			/// 현재 프린터 드라이버의 모델명을 얻거나 설정합니다.
			/// </summary>
			[Newtonsoft.Json.JsonProperty(PropertyName = "driver_model")]
			public string Model { get; set; }

			/// <summary>
			/// 현재 프린터 드라이버의 포트명을 얻거나 설정합니다.
			/// </summary>
			[Newtonsoft.Json.JsonProperty(PropertyName = "driver_port")]
			public string Port { get; set; }

			/// <summary>
			/// 현재 프린터 드라이버의 INF명을 얻거나 설정합니다.
			/// </summary>
			[Newtonsoft.Json.JsonProperty(PropertyName = "driver_inf")]
			public string Inf { get; set; }

			/// <summary>
			/// Used as the list text, which is how the hint row shows its prompt.
			/// </summary>
			public override string ToString() {
				return this.Name;
			}
		}
		#endregion


		#region Other Functions
		/// <summary>
		/// 프로그램 설정 창을 닫습니다.
		/// </summary>
		public void CloseSetting() {
			try {
				// Settings are saved before logging out, and any failure in either step is shown.
				saveAllPrinterSettings();
				Logout();
			} catch (Exception ex) {
				ShowMessage(ex.ToString());
			}
		}
		/// <summary>
		/// 프로그램을 제거합니다.
		/// </summary>
		public void Uninstall() {
			bool result = settingWindow.ShowYesNoMessageBox("정말 삭제하시겠습니까?", "경고");
			if (result && !model.RunUninstaller())
				ShowMessage("제거 프로그램 실행에 실패하였습니다. 다시 시도해 주십시오.");
		}
		/// <summary>
		/// 주어진 메시지를 표시합니다.
		/// </summary>
		/// <param name="message">표시할 메시지.</param>
		public void ShowMessage(string message) {
			settingWindow.ShowMessageBox(message, "");
		}

		public bool ShowYesNoMessage(string message, string caption) {
			return settingWindow.ShowYesNoMessageBox(message, caption);
		}
		/// <summary>
		/// 주어진 정보로 i-TASA 로그인을 시도합니다.
		/// </summary>
		public async Task<bool> LoginAsync(string username, string password) {
			string result = await this.model.LoginAsync(username, password);
			// The model returns "success" or an error text, which is shown to the user as it is.
			if (result == "success") {
				this.settingWindow.SetLoginControlVisibility(Visibility.Hidden);
				// After login, installed printers are reloaded and the location list is fetched.
				this.loadPrinters();
				this.loadClients();
				return true;
			} else {
				ShowMessage(result);
				return false;
			}
		}
		/// <summary>
		/// 로그아웃합니다.
		/// </summary>
		public void Logout() {
			string errorMessage;
			if (!model.Logout(out errorMessage))
				ShowMessage(errorMessage);
		}
		public async Task<bool> CheckSpoolServer(string ip, string port) {
			IPAddress endPoint;
			if (!IPAddress.TryParse(ip, out endPoint)) {
				ShowMessage("IP 주소가 올바른 형식이 아닙니다.");
				return false;
			}
			int Port;
			if(!int.TryParse(port, out Port)) {
				ShowMessage("포트가 올바른 형식이 아닙니다.");
				return false;
			}
			string message;
			// Spool settings are written only after a successful connection. A successful check
			// also turns Delayed on.
			if (!await this.model.CheckTCPConnect(endPoint, Port))
				message = "서버에 연결할 수 없습니다.";
			else {
				ShowMessage("서버 설정에 성공하였습니다.");
				Delayed = true;
				SpoolServerIp = ip;
				SpoolServerPort = Port;
				return true;
			}
			ShowMessage(message);
			return false;
		}
		#endregion
	}
}
