// Stand-in for the game's server: moving an account to another device (a code asked for on the account's device, given in on the other).
using System.Collections.Generic;
using System.Linq;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The code for the account the session plays: its character's number, until a device gives it in.
		ResponseBase DeviceCertCode(Session session, Req_DeviceCertCode req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			account.CertCode = account.CharacterSn.ToString("D8");

			Res_DeviceCertCode res = new Res_DeviceCertCode();
			res.code = account.CertCode;
			return res;
		}

		// The device (and its SNS id) that gives in an account's code logs into that account from now on.
		ResponseBase AddDevice(Session session, Req_AddDevice req)
		{
			Account account = null;
			foreach (Account candidate in accounts.Values)
			{
				if (!string.IsNullOrEmpty(req.code) && candidate.CertCode == req.code)
					account = candidate;
			}
			if (account == null)
				return Refuse();

			account.CertCode = string.Empty;
			Link(account, "device:" + req.android_uid);
			if (req.sns_type != (byte)SnsType.OWN && !string.IsNullOrEmpty(req.sns_sn))
				Link(account, "sns:" + req.sns_sn);
			return new Res_AddDevice();
		}

		// The key logs into the account from now on; the device's former account is kept under its own key.
		void Link(Account account, string key)
		{
			foreach (Account other in accounts.Values)
				other.LinkedKeys.Remove(key);
			if (key != account.DeviceKey)
				account.LinkedKeys.Add(key);
		}

		// The account a login's key plays: the one it was linked to, else the one made under it.
		Account ByKey(string key)
		{
			Account account = accounts.Values.FirstOrDefault(a => a.LinkedKeys.Contains(key));
			return account != null || accounts.TryGetValue(key, out account) ? account : null;
		}

		// The accounts as kept: each once, under its own key (an older file kept it under its linked keys too).
		void LinkDevices()
		{
			foreach (KeyValuePair<string, Account> pair in accounts.ToList())
			{
				if (pair.Key != pair.Value.DeviceKey)
					accounts.Remove(pair.Key);
			}
		}
	}
}
