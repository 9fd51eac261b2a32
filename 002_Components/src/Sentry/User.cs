/*
 * A serializable user record filled at construction from the hero and game managers. ServerName
 * gives the selected server's name, or an empty string when none is selected.
 */
using System;

namespace Sentry
{
	[Serializable]
	public class User
	{
		public string ServerName
		{
			get
			{
				if (视图_服务器列表.SelectedServer != null)
				{
					return 视图_服务器列表.SelectedServer.name;
				}
				return "";
			}
		}

		public User()
		{
			this.Id = HeroManager.Id.ToString();
			this.PlayerName = HeroManager.HeroName;
			this.UserId = GameManager.UserId;
		}

		public string Id;

		public string PlayerName;

		public int UserId;
	}
}
