// Stand-in for the game's server: the settings' push options and language, and the nickname change.
using System.Linq;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The nickname ticket a name change uses up.
		const int NicknameTicket = 97450;

		// Keeps the device's push options and language on the account (the character data's push_data answers from them).
		ResponseBase OptionControl(Session session, Req_OptionControl req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			account.Push = new MyPushAgreeData { push_all = req.push_all, push_night = req.push_night };
			account.Language = req.language_type;
			return new Res_OptionControl();
		}

		// Renames the character with a nickname ticket of its inventory, which is used up; a name another character holds is refused.
		ResponseBase CharacternameChange(Session session, Req_CharacternameChange req)
		{
			Account account = Character(session);
			if (account == null || string.IsNullOrEmpty(req.character_name))
				return Refuse();
			InventoryData ticket = account.Inventory.FirstOrDefault(i => i.item_index == NicknameTicket && i.item_count > 0);
			if (ticket == null)
				return new ResponseBase { error_code = (int)SERVER_ERROR.NO_MATERIAL };
			if (accounts.Values.Any(a => a != account && a.HasCharacter && a.CharacterName == req.character_name))
				return new ResponseBase { error_code = (int)SERVER_ERROR.USED_NICKNAME };

			account.CharacterName = req.character_name;
			if (--ticket.item_count == 0)
				account.Inventory.Remove(ticket);
			return new Res_CharacternameChange();
		}
	}
}
