/*
 * Groups small helpers behind one singleton: clipboard access, tag lookups, camera raycasts,
 * UI-to-screen coordinate scaling, epoch-millisecond time checks, vibration, support mail, popup
 * size clamping and GUID strings. Most methods stand alone. The time methods share
 * ParseToLocalTime and GetDifferentSec, so both operands are turned into local DateTime values
 * before they are subtracted. The only held state is the vibration flag, which gates Vibrator
 * until SetActiveVibrate changes it. Mail sending builds a diagnostic header, escapes it and hands
 * a mailto link to the operating system.
 */
using System;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Bratara
{
    public sealed class UtilManager : SingletonObject<UtilManager>
    {
        public UtilManager() { }

        #region object
        /// <summary>
        /// Both accessors go through a throwaway UnityEngine TextEditor, because that type exposes
        /// system clipboard paste and copy.
        /// </summary>
        public string Clipboard
        {
            get
            {
                var paste = new TextEditor();
                // Paste fills the editor's text from the system clipboard, and that text is what
                // the getter returns.
                paste.Paste();

                return paste.text;
            }
            set
            {
                var copy = new TextEditor();

                copy.text = value;

                // The value is assigned first and focus set before Copy, so Copy acts on the
                // editor holding the new text.
                copy.OnFocus();
                copy.Copy();
            }
        }

        /// <summary>
        /// Returns default(T) when no object carries the tag; when one does, the result is whatever
        /// GetComponent finds on it, which can be nothing.
        /// </summary>
        public T FindObject<T>(string _tag)
        {
            var obj = GameObject.FindWithTag(_tag);
            if (obj == null)
            {
                return default(T);
            }

            return obj.GetComponent<T>();
        }

        public GameObject FindObject(string _tag)
        {
            var obj = GameObject.FindWithTag(_tag);
            if (obj == null)
            {
                return null;
            }

            return obj;
        }

        /// <summary>
        /// True when _obj lies anywhere along the ray from the camera through the mouse, not only
        /// at the nearest hit. RaycastAll with infinite distance collects every collider, so
        /// objects hidden behind others still count.
        /// </summary>
        public bool ContainsObject(GameObject _obj, Camera _cam)
        {
            var ray = _cam.ScreenPointToRay(Input.mousePosition);

            var hits = Physics.RaycastAll(ray, float.PositiveInfinity);
            // With no hits RaycastAll yields an empty array, so the loop is skipped and false is
            // returned.
            if (hits == null) return false;

            var hitLength = hits.Length;
            for (int i = 0; i < hitLength; i++)
            {
                if (hits[i].collider.gameObject != _obj)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the nearest hit is examined: if it lacks _tag, null is returned even when a tagged
        /// object lies behind it. A null or empty _tag accepts any hit.
        /// </summary>
        public GameObject GetTouchObject(Camera _cam, string _tag)
        {
            var ray = _cam.ScreenPointToRay(Input.mousePosition);
            if (false == Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity))
            {
                return null;
            }

            if (false == string.IsNullOrEmpty(_tag) && false == hit.collider.CompareTag(_tag))
            {
                return null;
            }

            return hit.collider.gameObject;
        }

        /// <summary>
        /// Same nearest-hit rule, but the ray starts at a given screen point such as a touch
        /// position instead of the mouse.
        /// </summary>
        public GameObject GetTouchObject(Camera _cam, Vector2 _pos, string _tag = "")
        {
            var ray = _cam.ScreenPointToRay(_pos);
            if (false == Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity))
            {
                return null;
            }

            if (false == string.IsNullOrEmpty(_tag) && false == hit.collider.CompareTag(_tag))
            {
                return null;
            }

            return hit.collider.gameObject;
        }

        public GameObject GetTouchObject(Camera _cam)
        {
            var ray = _cam.ScreenPointToRay(Input.mousePosition);
            if (false == Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity))
            {
                return null;
            }

            return hit.collider.gameObject;
        }

        /// <summary>
        /// Maps a position measured from the screen centre into pixel coordinates. It scales each
        /// axis by destination/source size, divides by _ratio and adds half the destination size.
        /// Example: src 1280x720, dst 1920x1080, ratio (1,1), ui (100,-50) gives rates 1.5, so
        /// x=960+150=1110 and y=540-75=465.
        /// </summary>
        public Vector2 UIPosToInputPos(Vector2 _uiPos, Vector2 _srcScreenSize, Vector2 _dstScreenSize, Vector2 _ratio)
        {
            var xRate = _dstScreenSize.x / _srcScreenSize.x;
            var yRate = _dstScreenSize.y / _srcScreenSize.y;

            var x = (_dstScreenSize.x * 0.5f) + (_uiPos.x * xRate) / _ratio.x;
            var y = (_dstScreenSize.y * 0.5f) + (_uiPos.y * yRate) / _ratio.y;

            return new Vector2(x, y);
        }

        #endregion // object

        #region Time
        /// <summary>
        /// Times are epoch milliseconds, and the valid window is shifted _fixedTick seconds earlier
        /// at both ends: [_stdt - tick, _eddt - tick]. Example: stdt 10000, eddt 20000, tick 2
        /// accepts checks from 8000 through 18000, since each edge yields remain 0, which is not
        /// above 0.
        /// </summary>
        public bool IsValidTime(long _stdt, long _checkTime, float _fixedTick, long _eddt)
        {
            var remain = this.GetDifferentSec(_stdt, _checkTime) - _fixedTick;
            if (remain > 0)
            {
                return false;
            }

            remain = this.GetDifferentSec(_checkTime, _eddt) + _fixedTick;
            if (remain > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A zero bound means that side is open. Otherwise the method fails when the check time is
        /// before _stdt or after _eddt. A zero _checkTime makes GetDifferentSec return 0, so it
        /// passes both bounds.
        /// </summary>
        public bool IsValidTime(long _stdt, long _checkTime, long _eddt)
        {
            //utc = 0, not use
            if (_stdt == 0 && _eddt == 0)
            {
                return true;
            }

            var remain = this.GetDifferentSec(_stdt, _checkTime);
            if (_stdt != 0 && remain > 0)
            {
                return false;
            }

            remain = this.GetDifferentSec(_checkTime, _eddt);
            if (_eddt != 0 && remain > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the seconds from server time until the end; the value goes negative once the end
        /// has passed.
        /// </summary>
        public double GetRemainTime(long _serverUtcTime, long _eddt)
        {
            var serverDate = ParseToLocalTime(_serverUtcTime);
            var endDate = ParseToLocalTime(_eddt);

            TimeSpan timeSpan = endDate - serverDate;
            return timeSpan.TotalSeconds;
        }

        public DateTime ParseToLocalTime(long _ms)
        {
            // Reads _ms as milliseconds since the Unix epoch in UTC, then converts the result to
            // the device's local time.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(_ms).ToLocalTime();
        }

        public double GetDifferentMin(long _serverUtcTime, DateTime _compareDT)
        {
            var serverDate = ParseToLocalTime(_serverUtcTime);
            // DateTime subtraction ignores Kind, so _compareDT is treated as local time. The
            // result is positive when the server time is later.
            TimeSpan timeSpan = serverDate - _compareDT;
            return timeSpan.TotalMinutes;
        }

        public double GetDifferentSec(long _serverUtcTime, long _compareDT)
        {
			// A zero argument yields 0 instead of a huge epoch-based difference; the IsValidTime
			// overloads rely on this to treat zero as "no bound".
			if (_serverUtcTime == 0 || _compareDT == 0)
			{
                return 0;
            }

            var serverDate = ParseToLocalTime(_serverUtcTime);
            var compareDate = ParseToLocalTime(_compareDT);
            TimeSpan timeSpan = serverDate - compareDate;
            return timeSpan.TotalSeconds;
        }

        public bool IsDifferentDay(long _serverUtcTime, long _compareDT)
        {
            var serverDate = ParseToLocalTime(_serverUtcTime);
            var compareDate = ParseToLocalTime(_compareDT);

            // Compares calendar dates in the device's time zone, so two instants on the same UTC
            // day can still count as different days.
            return serverDate.Date != compareDate.Date ? true : false;
        }

        public bool CheckRate(int _rate)
        {
            // Integer Range excludes its upper bound, giving 1 to 100, so _rate is a percent
            // chance: 0 never succeeds, 100 or more always does, and 30 succeeds for 30 of the 100
            // values.
            var value = UnityEngine.Random.Range(1, 101);
            return value <= _rate ? true : false;
        }
        #endregion

        #region vibrate

        /// <summary>
        /// Vibration is on by default; only SetActiveVibrate changes it.
        /// </summary>
        private bool m_bVibrate = true;

        public void Vibrator(long _ms)
        {
            if (false == m_bVibrate)
            {
                return;
            }

            // Zero or negative durations are ignored before the platform call through
            // AndroidManager.
            if (_ms <= 0)
            {
                return;
            }

            AndroidManager.Instance.PlayVibrator(_ms);
        }

        public void SetActiveVibrate(bool _active)
        {
            m_bVibrate = _active;
        }
        #endregion

        #region email


        /// <summary>
        /// Puts a header with id, device model, app version, bundle version, platform and login
        /// type above the user's body. It escapes the subject and the combined text, then opens a
        /// mailto link, leaving the sending to the device's mail app.
        /// </summary>
        public void SendToMail(string _emailAddress, string _subject, string _body, string _uuid, string _loginType, int _bundleVer = 0)
        {
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("=====================================\n");
            sBuilder.Append("ID : ");
            sBuilder.Append(_uuid);
            sBuilder.Append("\n");
            sBuilder.Append("DEVICE MODEL : ");
            sBuilder.Append(SystemInfo.deviceModel);
            sBuilder.Append("\n");
            sBuilder.Append("VERSION : ");
            sBuilder.Append(Application.version);
            sBuilder.Append("\n");
            sBuilder.Append("BUNDLE VERSION : ");
            sBuilder.Append(_bundleVer);
            sBuilder.Append("\n");
            sBuilder.Append("PLATFORM : ");
            sBuilder.Append(Application.platform);
            sBuilder.Append("\n");
            sBuilder.Append("LOGIN : ");
            sBuilder.Append(_loginType);
            sBuilder.Append("\n");
            sBuilder.Append("=====================================");
            sBuilder.Append("\n");
            sBuilder.Append(_body);

            _subject = this.EscapeURL(_subject);
            // The builder's text already contains the original body, so overwriting _body here
            // loses nothing.
            _body = this.EscapeURL(sBuilder.ToString());

            Application.OpenURL("mailto:" + _emailAddress + "?subject=" + _subject + "&body=" + _body);

            // The builder is cleared only after its string has been taken and the URL opened.
            ExtensionManager.Clear(sBuilder);
        }

        public string EscapeURL(string _url)
        {
            return WWW.EscapeURL(_url).Replace("+", "%20");
        }

        public void KillApp()
        {
            Process currentProc = Process.GetCurrentProcess();
            currentProc.Kill();
        }

        public void ScreenShot()
        {
            // The file name is the milliseconds elapsed since UTC midnight, and the file is
            // written under Application.dataPath.
            var fileName = Application.dataPath + "/" + DateTime.UtcNow.TimeOfDay.TotalMilliseconds + ".png";
            ScreenCapture.CaptureScreenshot(fileName);
        }

        #endregion // email

        #region Fixed PopUp Size
        /// <summary>
        /// Shrinks by the smaller of the two ratios so both sides fit and the aspect ratio is kept;
        /// a size already within the limits comes back unchanged. Example: max 800x600, current
        /// 1600x900 gives rates 0.5 and 0.667, so 0.5 is used, giving 800x450.
        /// </summary>
        public Vector2 FixedToMaxSize(int _maxWidth, int _maxHeight, int _currentWidth, int _currentHeight)
        {
            Vector2 currentSize = new Vector2(_currentWidth, _currentHeight);

            if (_currentWidth > _maxWidth || _currentHeight > _maxHeight)
            {
                var widthRate = (float)_maxWidth / (float)_currentWidth;
                var heightRate = (float)_maxHeight / (float)_currentHeight;
                var lowRate = widthRate < heightRate ? widthRate : heightRate;

                currentSize *= lowRate;
            }

            return currentSize;
        }
        #endregion

        public string GetNewGuid()
        {
            var myGuid = System.Guid.NewGuid();
            // Sixteen GUID bytes encode to 24 Base64 characters ending in "==". Removing '/' can
            // shorten the string, while '+' and '=' remain.
            var encoded = System.Convert.ToBase64String(myGuid.ToByteArray());


            return encoded.Replace("/", string.Empty);
        }

        #region deviceSoultion
        /// <summary>
        /// Uses the same formula as the four-argument overload, with GameManager's game size as the
        /// source, its device size as the destination and its Ratio as the divisor.
        /// </summary>
        public Vector2 UIPosToInputPos(Vector2 _uiPos)
        {
            var xRate = SingletonGameObject<GameManager>.Instance.DeviceScreenSize.x / SingletonGameObject<GameManager>.Instance.GameScreenSize.x;
            var yRate = SingletonGameObject<GameManager>.Instance.DeviceScreenSize.y / SingletonGameObject<GameManager>.Instance.GameScreenSize.y;

            var x = (SingletonGameObject<GameManager>.Instance.DeviceScreenSize.x * 0.5f) + (_uiPos.x * xRate) / SingletonGameObject<GameManager>.Instance.Ratio.x;
            var y = (SingletonGameObject<GameManager>.Instance.DeviceScreenSize.y * 0.5f) + (_uiPos.y * yRate) / SingletonGameObject<GameManager>.Instance.Ratio.y;

            return new Vector2(x, y);
        }
        #endregion
    }
}
