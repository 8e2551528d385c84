/*
 * Provides one WPF window that reads and changes several per-user Windows shell settings: visual
 * effects, taskbar animations, file-extension display, hibernation, Start menu shortcuts and Edge
 * protocol registrations. Each setting follows the same pattern. A Check method reads the registry
 * or file system and updates a status text and, for most settings, a pair of buttons. A click
 * handler shows the wait cursor, runs the matching Set method on a thread-pool thread, then calls
 * the Check method again back on the UI thread. The constructor runs every Check method once, and
 * most Set paths end by terminating a shell process so the shell picks up the change.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace app1synevia
{
    public partial class MainWindow : Window
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        /// <summary>
        /// CharSet.Auto marshals the lParam string as Unicode on current Windows, matching how the
        /// setting name is broadcast in ChangeVisualEffects.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);

        [DllImport("secur32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetUserNameEx(int nameFormat, StringBuilder userName, ref uint nameSize);

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        // Winuser.h 定数
        private const uint SPI_SETCLIENTAREAANIMATION = 0x1043;
        private const uint SPIF_UPDATEINIFILE = 0x01;
        private const uint SPIF_SENDCHANGE = 0x02;
        /// <summary>
        /// Cast to IntPtr when used, so SendMessageTimeout delivers the message to every top-level
        /// window.
        /// </summary>
        private const uint HWND_BROADCAST = 0xFFFF;
        private const uint WM_SETTINGCHANGE = 0x001A;
        private const uint SMTO_ABORTIFHUNG = 0x0002;
        private const int SHCNE_ASSOCCHANGED = 0x8000000;
        private const uint SHCNF_IDLIST = 0x00;

        // 活性・非活性の色定義
        private static readonly SolidColorBrush ActiveBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0078D4"));
        private static readonly SolidColorBrush InactiveBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3B3B3B"));

        public MainWindow()
        {
            // The named controls only exist after InitializeComponent, so the name lookup and
            // CheckAllSettings must come after it.
            InitializeComponent();
            AccountNameText.Text = GetUserDisplayName();
            CheckAllSettings();
        }

        /// <summary>
        /// Tries GetUserNameEx with format 3 first and falls back to Environment.UserName if the
        /// call fails, returns blank text, or throws (for example when the DLL cannot be loaded).
        /// </summary>
        private string GetUserDisplayName()
        {
            try
            {
                StringBuilder sb = new StringBuilder(100);
                // The buffer size is passed in and out as a character count. A name longer than
                // the 100-character capacity makes the call return false, which leads to the
                // fallback.
                uint size = (uint)sb.Capacity;
                if (GetUserNameEx(3, sb, ref size))
                {
                    string name = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(name)) return name;
                }
            }
            catch { }
            return Environment.UserName;
        }

        /// <summary>
        /// Only the constructor calls this. The click handlers refresh just the settings they
        /// change.
        /// </summary>
        private void CheckAllSettings()
        {
            CheckExtensionSetting();
            CheckVisualSetting();
            CheckTaskbarAnimSetting();
            CheckHibernateSetting();
            CheckRedirectSetting();
        }

        // --- 左側ナビゲーションメニューの切り替え ---
        private void NavList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while any page field is still null, so the handler does nothing if the event
            // fires before every page element has been assigned.
            if (PageVisual == null || PageTaskbar == null || PageExplorer == null || PagePower == null || PageStartRegister == null || PageRedirect == null) return;

            PageVisual.Visibility = Visibility.Collapsed;
            PageTaskbar.Visibility = Visibility.Collapsed;
            PageExplorer.Visibility = Visibility.Collapsed;
            PagePower.Visibility = Visibility.Collapsed;
            PageStartRegister.Visibility = Visibility.Collapsed;
            PageRedirect.Visibility = Visibility.Collapsed;

            // Indices 0 to 5 follow the order of the pages above. Any other index, such as -1 when
            // nothing is selected, leaves every page collapsed.
            switch (NavList.SelectedIndex)
            {
                case 0:
                    PageVisual.Visibility = Visibility.Visible;
                    break;
                case 1:
                    PageTaskbar.Visibility = Visibility.Visible;
                    break;
                case 2:
                    PageExplorer.Visibility = Visibility.Visible;
                    break;
                case 3:
                    PagePower.Visibility = Visibility.Visible;
                    break;
                case 4:
                    PageStartRegister.Visibility = Visibility.Visible;
                    break;
                case 5:
                    PageRedirect.Visibility = Visibility.Visible;
                    break;
            }
        }

        // --- ローディング表示 ---
        private void StartLoading()
        {
            // OverrideCursor applies to the whole application. Every click handler calls
            // StartLoading before its await and StopLoading after it.
            Mouse.OverrideCursor = Cursors.Wait;
            LoadingBar.Visibility = Visibility.Visible;
        }

        private void StopLoading()
        {
            Mouse.OverrideCursor = null;
            LoadingBar.Visibility = Visibility.Collapsed;
        }

        // --- ボタンの活性状態更新 ---
        private void SetButtonActiveState(Button activeBtn, Button inactiveBtn)
        {
            // Exactly one button of each pair gets the highlight colour; the other one is dimmed.
            activeBtn.Background = ActiveBrush;
            inactiveBtn.Background = InactiveBrush;
        }

        // --- 視覚効果 (VisualEffects) ---
        private void CheckVisualSetting()
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects";
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (rk != null)
                {
                    object val = rk.GetValue("VisualFXSetting");
                    // A missing value counts as 0 and falls into the auto/custom branch. If the
                    // key itself is missing, nothing is updated and the text keeps its XAML
                    // default.
                    int intVal = val != null ? Convert.ToInt32(val) : 0;
                    
                    if (intVal == 1)
                    {
                        VisualStatusText.Text = "現在の状態: 【デザイン優先】";
                        SetButtonActiveState(BtnVisualAppearance, BtnVisualPerformance);
                    }
                    else if (intVal == 2)
                    {
                        VisualStatusText.Text = "現在の状態: 【パフォーマンス優先（軽量化）】";
                        SetButtonActiveState(BtnVisualPerformance, BtnVisualAppearance);
                    }
                    else
                    {
                        VisualStatusText.Text = "現在の状態: 【自動 / カスタム】";
                        // Neither preset is active here, so both buttons are dimmed instead of
                        // being passed to SetButtonActiveState.
                        BtnVisualAppearance.Background = InactiveBrush;
                        BtnVisualPerformance.Background = InactiveBrush;
                    }
                }
            }
        }

        private async void SetBestAppearance_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            // The registry write and broadcast run off the UI thread. Because of the await, the
            // Check calls below run back on the UI thread, where the controls can be updated.
            await Task.Run(() => { ChangeVisualEffects(1); });
            // Both the visual and the taskbar animation state are read again after the write.
            CheckVisualSetting();
            CheckTaskbarAnimSetting();
            StopLoading();
        }

        private async void SetBestPerformance_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() => { ChangeVisualEffects(2); });
            CheckVisualSetting();
            CheckTaskbarAnimSetting();
            StopLoading();
        }

        /// <summary>
        /// Value 1 or 2 is stored as VisualFXSetting. The same value also selects client-area
        /// animation: 2 turns it off, and anything else turns it on.
        /// </summary>
        private void ChangeVisualEffects(int value)
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects";
            // Opens the key for writing, or creates it if it does not exist yet, so the value can
            // be stored even on a profile that has never had it.
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath, true) ?? Registry.CurrentUser.CreateSubKey(keyPath))
            {
                if (rk != null) rk.SetValue("VisualFXSetting", value, RegistryValueKind.DWord);
            }

            IntPtr animationValue = (value == 2) ? IntPtr.Zero : new IntPtr(1);
            // SPIF_UPDATEINIFILE | SPIF_SENDCHANGE (0x03) stores the animation flag in the user
            // profile and notifies other windows. The return value is ignored.
            SystemParametersInfo(SPI_SETCLIENTAREAANIMATION, 0, animationValue, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);

            // SMTO_ABORTIFHUNG with a 100 ms timeout keeps a hung window from blocking this worker
            // thread for long. The result is discarded with out _.
            SendMessageTimeout((IntPtr)HWND_BROADCAST, WM_SETTINGCHANGE, IntPtr.Zero, "VisualFXSetting", SMTO_ABORTIFHUNG, 100, out _);
        }

        // --- タスクバーアニメーション設定 ---
        private void CheckTaskbarAnimSetting()
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (rk != null)
                {
                    object val = rk.GetValue("TaskbarAnimations");
                    // Only a stored value of exactly 1 counts as enabled. A missing value or any
                    // other number shows the disabled state.
                    if (val != null && Convert.ToInt32(val) == 1)
                    {
                        TaskbarAnimStatusText.Text = "現在の状態: 【有効】";
                        SetButtonActiveState(BtnTaskbarAnimEnable, BtnTaskbarAnimDisable);
                    }
                    else
                    {
                        TaskbarAnimStatusText.Text = "現在の状態: 【無効】";
                        SetButtonActiveState(BtnTaskbarAnimDisable, BtnTaskbarAnimEnable);
                    }
                }
            }
        }

        private async void EnableTaskbarAnim_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() =>
            {
                // The value is written before explorer is terminated so that a new explorer reads
                // the updated setting.
                SetTaskbarAnim(1);
                RestartExplorer();
            });
            CheckTaskbarAnimSetting();
            StopLoading();
        }

        private async void DisableTaskbarAnim_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() =>
            {
                SetTaskbarAnim(0);
                RestartExplorer();
            });
            CheckTaskbarAnimSetting();
            StopLoading();
        }

        /// <summary>
        /// Opens the existing key without creating it. If Explorer\Advanced is missing, nothing is
        /// written, and the restart and refresh still run.
        /// </summary>
        private void SetTaskbarAnim(int value)
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                if (rk != null) rk.SetValue("TaskbarAnimations", value, RegistryValueKind.DWord);
            }
        }

        // --- 拡張子表示設定 ---
        private void CheckExtensionSetting()
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (rk != null)
                {
                    object val = rk.GetValue("HideFileExt");
                    // HideFileExt is inverted: 0 means extensions are shown. A missing value or
                    // any nonzero value is reported as hidden.
                    if (val != null && (int)val == 0)
                    {
                        ExtensionStatusText.Text = "現在の状態: 拡張子は【表示】されています";
                        SetButtonActiveState(BtnExtensionEnable, BtnExtensionDisable);
                    }
                    else
                    {
                        ExtensionStatusText.Text = "現在の状態: 拡張子は【非表示】になっています";
                        SetButtonActiveState(BtnExtensionDisable, BtnExtensionEnable);
                    }
                }
            }
        }

        private async void EnableExtension_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() =>
            {
                // Showing extensions means writing HideFileExt = 0, and DisableExtension_Click
                // writes 1.
                SetHideFileExt(0);
                RestartExplorer();
            });
            CheckExtensionSetting();
            StopLoading();
        }

        private async void DisableExtension_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() =>
            {
                SetHideFileExt(1);
                RestartExplorer();
            });
            CheckExtensionSetting();
            StopLoading();
        }

        private void SetHideFileExt(int value)
        {
            string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath, true))
            {
                if (rk != null) rk.SetValue("HideFileExt", value, RegistryValueKind.DWord);
            }
        }

        // --- 電源コントロールの更新・設定 ---
        private void CheckHibernateSetting()
        {
            // The state is judged only by whether the hibernation file exists at this fixed path,
            // not by the registry values that SetHibernate writes.
            bool isEnabled = File.Exists(@"C:\hiberfil.sys");
            if (isEnabled)
            {
                HibernateStatusText.Text = "現在の状態: 【有効】(スタートの電源オプションに表示中)";
                SetButtonActiveState(BtnHibernateEnable, BtnHibernateDisable);
            }
            else
            {
                HibernateStatusText.Text = "現在の状態: 【無効】";
                SetButtonActiveState(BtnHibernateDisable, BtnHibernateEnable);
            }
        }

        private async void EnableHibernate_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() => { SetHibernate(true); });
            CheckHibernateSetting();
            StopLoading();
        }

        private async void DisableHibernate_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() => { SetHibernate(false); });
            CheckHibernateSetting();
            StopLoading();
        }

        /// <summary>
        /// Order: elevated powercfg, then the HKCU value, then the HKLM value, then the explorer
        /// restart. The outer catch swallows everything. If elevation is refused, Process.Start
        /// throws and none of the later steps run.
        /// </summary>
        private void SetHibernate(bool enable)
        {
            try
            {
                // 管理者権限を取得して powercfg を直接実行
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = "powercfg.exe",
                    Arguments = enable ? "/hibernate on" : "/hibernate off",
                    Verb = "runas", // 管理者権限（昇格）を要求
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                // The runas verb only works with UseShellExecute = true. Waiting for exit lets
                // CheckHibernateSetting see the file after powercfg has finished.
                using (Process process = Process.Start(psi))
                {
                    process?.WaitForExit();
                }

                // 電源メニューへの「休止状態」項目の表示を切り替え
                int value = enable ? 1 : 0;

                // 1. ユーザー設定を変更
                string keyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel";
                // Opens the key or creates it when missing. The ?. skips the write if both calls
                // return null.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath, true) ?? Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    rk?.SetValue("PowerOptionShowHibernate", value, RegistryValueKind.DWord);
                }

                // 2. システム全体（HKEY_LOCAL_MACHINE）の設定も変更（管理者権限が必要）
                string machinePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel";
                // Writing under HKEY_LOCAL_MACHINE needs administrator rights, and this process
                // itself is not elevated by the code shown. If this fails, the user is told, and
                // the explorer restart below still runs for the HKCU value written above.
                try
                {
                    using (RegistryKey rkMachine = Registry.LocalMachine.OpenSubKey(machinePath, true) ?? Registry.LocalMachine.CreateSubKey(machinePath))
                    {
                        rkMachine?.SetValue("PowerOptionShowHibernate", value, RegistryValueKind.DWord);
                    }
                }
                catch (Exception ex)
                {
                    // This method runs on a thread-pool thread, so the message box is marshalled
                    // to the UI thread. Invoke blocks this worker until the box is closed, and
                    // only then is explorer restarted.
                    Dispatcher.Invoke(() => MessageBox.Show(this, "システム全体の設定を変更できませんでした（管理者権限が必要です）。\n" + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning));
                }

                // スタートメニューに即座に反映させるため、エクスプローラーを再起動
                RestartExplorer();
            }
            catch { }
        }

        // --- スタートメニューへの簡易登録 ---
        private void BrowseFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "実行可能ファイル・全ファイル (*.exe;*.bat;*.cmd;*.lnk)|*.exe;*.bat;*.cmd;*.lnk|すべてのファイル (*.*)|*.*",
                Title = "スタートメニューに追加するファイルを選択"
            };

            // ShowDialog returns bool?, and only an explicit true (the user confirmed a file)
            // fills the fields.
            if (ofd.ShowDialog() == true)
            {
                TxtFilePath.Text = ofd.FileName;
                // The suggested title is the file name without its extension: C:\Tools\app.exe
                // gives "app".
                TxtAppTitle.Text = Path.GetFileNameWithoutExtension(ofd.FileName);
            }
        }

        private async void RegisterToStartMenu_Click(object sender, RoutedEventArgs e)
        {
            // Both text boxes are read here on the UI thread, because the background lambda below
            // must not touch controls.
            string targetPath = TxtFilePath.Text;
            string appTitle = TxtAppTitle.Text.Trim();

            // A blank path or a file that no longer exists makes the handler return silently,
            // without a message or loading state.
            if (string.IsNullOrEmpty(targetPath) || !File.Exists(targetPath))
            {
                return;
            }

            if (string.IsNullOrEmpty(appTitle))
            {
                appTitle = Path.GetFileNameWithoutExtension(targetPath);
            }

            StartLoading();
            string error = null;
            await Task.Run(() =>
            {
                try
                {
                    string programsDir = Environment.GetFolderPath(Environment.SpecialFolder.Programs); 
                    // Title "app" gives <Programs folder>\app.lnk, in the current user's Start
                    // menu programs folder.
                    string shortcutPath = Path.Combine(programsDir, appTitle + ".lnk");

                    // PowerShellを直接呼び出してショートカットを作成
                    CreateShortcutViaPowerShell(targetPath, shortcutPath);

                    // Windowsにショートカットの更新を通知
                    SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);

                    // スタートメニューの検索結果などに即座に反映させるために関連プロセスを再起動
                    Process[] startMenuProcesses = Process.GetProcessesByName("StartMenuExperienceHost");
                    // Killing StartMenuExperienceHost and SearchHost is meant to make the new
                    // shortcut show up without signing out. A failure here is reported like a
                    // failed shortcut creation.
                    foreach (var p in startMenuProcesses)
                    {
                        p.Kill();
                    }

                    Process[] searchProcesses = Process.GetProcessesByName("SearchHost");
                    foreach (var p in searchProcesses)
                    {
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    // The message is captured in the closure and read after the await on the UI
                    // thread. Any exception in the block lands here, including the one
                    // CreateShortcutViaPowerShell throws.
                    error = ex.Message;
                }
            });
            StopLoading();
            // On failure the user is told and the fields are kept, so the entry can be corrected.
            if (error != null)
            {
                MessageBox.Show(this, "スタートメニューに登録できませんでした。\n" + error, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The fields are cleared only after a run with no error.
            TxtFilePath.Text = string.Empty;
            TxtAppTitle.Text = string.Empty;
        }

        // --- スタートメニューフォルダを直接開く処理 ---
        private void OpenStartMenuFolder_Click(object sender, RoutedEventArgs e)
        {
            string programsDir = Environment.GetFolderPath(Environment.SpecialFolder.Programs); 
            // Shell-executing a directory path opens it in a File Explorer window.
            Process.Start(new ProcessStartInfo { FileName = programsDir, UseShellExecute = true });
        }

        private void CreateShortcutViaPowerShell(string targetFile, string shortcutPath) 
        {
            // GetDirectoryName returns null for a root path such as C:\, so an empty working
            // directory is written in that case.
            string workDir = Path.GetDirectoryName(targetFile) ?? "";
            // Each value sits inside PowerShell single quotes and is passed through
            // QuotePowerShell. A path like C:\My's Tools\a.exe becomes 'C:\My''s Tools\a.exe' in
            // the script.
            string cmd = $"$s=(New-Object -COM WScript.Shell).CreateShortcut('{QuotePowerShell(shortcutPath)}');$s.TargetPath='{QuotePowerShell(targetFile)}';$s.WorkingDirectory='{QuotePowerShell(workDir)}';$s.Save()"; 
            // -EncodedCommand expects Base64 of UTF-16LE text, which is what Encoding.Unicode
            // produces. This avoids quoting the whole script on the command line.
            string encodedCmd = Convert.ToBase64String(Encoding.Unicode.GetBytes(cmd));

            // UseShellExecute = false together with CreateNoWindow keeps a console window from
            // appearing.
            ProcessStartInfo psi = new()
            {
                FileName = "powershell.exe",
                Arguments = $"-NoProfile -NonInteractive -EncodedCommand {encodedCmd}",
                CreateNoWindow = true,
                UseShellExecute = false
            };

            using var process = Process.Start(psi);
            // If no process object is returned, the method returns without checking any exit code,
            // and the caller treats that as success.
            if (process == null) return;

            process.WaitForExit();
            // A title that is not a valid file name makes CreateShortcut or Save fail inside
            // PowerShell, which then exits with a nonzero code.
            if (process.ExitCode != 0) throw new InvalidOperationException($"PowerShell がショートカットを作成できませんでした (終了コード {process.ExitCode})。");
        }

        // PowerShell の単一引用符文字列用に引用符を二重化
        private static string QuotePowerShell(string value)
        {
            // PowerShell treats the curly single quotes U+2018, U+2019, U+201A and U+201B as
            // single-quote delimiters too. Doubling each one keeps it a literal character inside
            // the quoted string.
            return value.Replace("'", "''")
                .Replace("\u2018", "\u2018\u2018")
                .Replace("\u2019", "\u2019\u2019")
                .Replace("\u201A", "\u201A\u201A")
                .Replace("\u201B", "\u201B\u201B");
        }

        // --- 検索・Edge リダイレクト回避の処理 ---
        private void CheckRedirectSetting()
        {
            // Only the presence of the microsoft-edge key under HKCU classes is checked, whatever
            // it contains. No buttons are updated for this page, only the status text.
            bool isHijacked = false;

            // Microsoft EdgeのURLハンドラがユーザープロファイルで上書き定義されているかを検査
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Classes\microsoft-edge"))
            {
                if (rk != null)
                {
                    isHijacked = true;
                }
            }

            if (isHijacked)
            {
                RedirectStatusText.Text = "現在の状態: カスタムプロトコル設定あり（復旧推奨）";
            }
            else
            {
                RedirectStatusText.Text = "現在の状態: 【正常 (標準状態)】";
            }
        }

        private async void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            StartLoading();
            await Task.Run(() => { ResetSearchProtocol(); });
            CheckRedirectSetting();
            StopLoading();
        }

        private void ResetSearchProtocol()
        {
            try
            {
                // Only the per-user copies under HKCU\Software\Classes are deleted, so protocol
                // registrations elsewhere in the registry are left in place.
                string[] hijackedProtocols = { "microsoft-edge", "microsoft-edge-holographic", "MSEdgeHTM" };
                foreach (var proto in hijackedProtocols)
                {
                    string keyPath = $@"Software\Classes\{proto}";
                    try
                    {
                        // With false as the second argument, a missing key raises no exception.
                        // The per-key catch lets the loop go on to the other names if one deletion
                        // fails.
                        Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
                    }
                    catch
                    {

                    }
                }

                // An exception while killing SearchHost jumps to the outer catch, which skips the
                // SHChangeNotify call below.
                Process[] searchProcesses = Process.GetProcessesByName("SearchHost");
                foreach (var p in searchProcesses)
                {
                    p.Kill();
                }

                SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            }
            catch { }
        }

        // --- エクスプローラー再起動 ---
        private void RestartExplorer()
        {
            try
            {
                // Every process named explorer is terminated; nothing here starts a new one. The
                // single catch around the loop means one failed Kill stops the remaining ones.
                Process[] processes = Process.GetProcessesByName("explorer");
                foreach (Process p in processes)
                {
                    p.Kill();
                }
            }
            catch { }
        }
    }
}
