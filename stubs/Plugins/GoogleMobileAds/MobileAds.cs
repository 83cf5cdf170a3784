// Stand-in for Google Mobile Ads: every ad loads at once and is "shown" as one "[ads] " log line.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Bottom
	}

	public sealed class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		private readonly int m_nWidth;
		private readonly int m_nHeight;

		public AdSize(int _width, int _height)
		{
			m_nWidth = _width;
			m_nHeight = _height;
		}

		public override string ToString()
		{
			return m_nWidth + "x" + m_nHeight;
		}
	}

	public sealed class AdRequest
	{
		private AdRequest()
		{ }

		public sealed class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public sealed class CustomNativeTemplateAd
	{ }

	public static class MobileAds
	{
		public static void Initialize(string _appId)
		{
			Debug.Log("[ads] initialized " + _appId);
		}

		/// <summary>
		/// Runs _action at the start of a later frame: ad events come after the call that caused
		/// them, on the frame loop.
		/// </summary>
		internal static void Later(Action _action)
		{
			Task.Factory.StartNew(_action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
		}
	}

	public sealed class BannerView
	{
		private readonly string m_sUnitId;
		private readonly AdSize m_Size;
		private string m_sPosition;

		public BannerView(string _unitId, AdSize _size, AdPosition _position)
		{
			m_sUnitId = _unitId;
			m_Size = _size;
			m_sPosition = _position.ToString();
		}

		public BannerView(string _unitId, AdSize _size, int _x, int _y)
		{
			m_sUnitId = _unitId;
			m_Size = _size;
			m_sPosition = _x + "," + _y;
		}

		/// <summary>
		/// No ad is fetched and no load event is raised; the line is logged at once.
		/// </summary>
		public void LoadAd(AdRequest _request)
		{
			Debug.Log("[ads] banner " + m_sUnitId + " " + m_Size + " loaded");
		}

		public void SetPosition(AdPosition _position)
		{
			m_sPosition = _position.ToString();
		}

		public void Show()
		{
			Debug.Log("[ads] banner " + m_sUnitId + " shown at " + m_sPosition);
		}

		public void Hide()
		{
			Debug.Log("[ads] banner " + m_sUnitId + " hidden");
		}
	}

	public sealed class InterstitialAd
	{
		private readonly string m_sUnitId;
		private bool m_bLoaded;

		public InterstitialAd(string _unitId)
		{
			m_sUnitId = _unitId;
		}

		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest _request)
		{
			// Loading succeeds at once, so IsLoaded is true right after LoadAd; the real SDK loads
			// over the network and may fail.
			m_bLoaded = true;
			Debug.Log("[ads] interstitial " + m_sUnitId + " loaded");
		}

		public bool IsLoaded()
		{
			return m_bLoaded;
		}

		public void Show()
		{
			m_bLoaded = false;
			Debug.Log("[ads] interstitial " + m_sUnitId + " shown");
			MobileAds.Later(delegate ()
			{
				Debug.Log("[ads] interstitial " + m_sUnitId + " closed");
				if (OnAdClosed != null)
				{
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}
	}

	public sealed class RewardBasedVideoAd
	{
		private static readonly RewardBasedVideoAd s_Instance = new RewardBasedVideoAd();

		private string m_sUnitId;
		private bool m_bLoaded;

		public static RewardBasedVideoAd Instance
		{
			get { return s_Instance; }
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;

		public bool IsLoaded()
		{
			return m_bLoaded;
		}

		public void LoadAd(AdRequest _request, string _unitId)
		{
			m_sUnitId = _unitId;
			MobileAds.Later(delegate ()
			{
				m_bLoaded = true;
				Debug.Log("[ads] rewarded video " + m_sUnitId + " loaded");
				if (OnAdLoaded != null)
				{
					OnAdLoaded(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// The video is watched to the end: the reward follows on a later frame.
		/// </summary>
		public void Show()
		{
			m_bLoaded = false;
			Debug.Log("[ads] rewarded video " + m_sUnitId + " shown");
			// Only OnAdRewarded is raised; the real ad also raises opening and closing events, and
			// here OnAdFailedToLoad is never raised.
			MobileAds.Later(delegate ()
			{
				Debug.Log("[ads] rewarded video " + m_sUnitId + " rewarded and closed");
				if (OnAdRewarded != null)
				{
					OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
				}
			});
		}
	}
}
