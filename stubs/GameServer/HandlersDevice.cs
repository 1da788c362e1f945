// Stand-in for the game's server: moving an account to another device (a code asked for on the account's device, given in on the other).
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

		void Link(Account account, string key)
		{
			accounts[key] = account;
			if (key != account.DeviceKey && !account.LinkedKeys.Contains(key))
				account.LinkedKeys.Add(key);
		}

		// The accounts as kept: a linked key names the same account as the key it was linked to.
		void LinkDevices()
		{
			foreach (Account account in new System.Collections.Generic.List<Account>(accounts.Values))
			{
				if (accounts.TryGetValue(account.DeviceKey, out Account owner) && owner == account)
				{
					foreach (string key in account.LinkedKeys)
						accounts[key] = account;
				}
			}
		}
	}
}
