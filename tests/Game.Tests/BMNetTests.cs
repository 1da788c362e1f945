/*
 * Sends packets through PurePacket's Create, Serialize and Deserialize and checks that the packet
 * id, the type registered for that id and the nested fields come back. The request carries an
 * array and lists of data objects. The response carries an inventory item with its own skill and
 * socket lists. A third packet carries only an error code, which is read back through the base
 * ResponseBase type.
 */
using System.Collections.Generic;
using BMNet;
using Xunit;

namespace Game.Tests
{
	public class BMNetTests
	{
		[Fact]
		public void RequestAndResponseWithNestedDataSurviveTheEnvelope()
		{
			Req_SuccessQuest req = new Req_SuccessQuest();
			req.add_reward_gold = 5;
			req.quest = new bool[] { true, false, true };
			req.items_drop = new List<ItemData> { new ItemData { inven_sn = 77, item_index = 1001, item_count = 3 } };
			req.achieve_update_datas = new List<AchievementUpdateData> { new AchievementUpdateData { index = 9, grade = 2, count = 4 } };

			// The serialized bytes become a new packet, and GetPacket then rebuilds the typed
			// object, so each field below is checked on the read-back copy and not on req.
			PurePacket sent = PurePacket.Deserialize(PurePacket.Create(req).Serialize());
			Assert.Equal(PACKET_ID.PROTOCOL_QUEST_SUCCESS_REQ, (PACKET_ID)sent.pid);
			// GetPacketType maps the id back to its class, which is how a receiver learns what a
			// packet holds before it reads it.
			Assert.Equal(typeof(Req_SuccessQuest), PurePacket.GetPacketType(sent.pid));
			Req_SuccessQuest receivedReq = sent.GetPacket<Req_SuccessQuest>();
			Assert.Equal(5, receivedReq.add_reward_gold);
			Assert.Equal(new bool[] { true, false, true }, receivedReq.quest);
			Assert.Equal(77, receivedReq.items_drop[0].inven_sn);
			Assert.Equal(4, receivedReq.achieve_update_datas[0].count);

			InventoryData item = new InventoryData { inven_sn = 5, item_index = 2001 };
			item.items_skill = new List<SkillData> { new SkillData { skill_index = (int)SkillType.HP, skill_point = 7 } };
			item.items_socket = new List<SocketData> { new SocketData { socket_arr = 1, isfree = true } };
			Res_GetInventoryData res = new Res_GetInventoryData { inven_data = new List<InventoryData> { item }, inven_index = 3 };

			PurePacket answer = PurePacket.Deserialize(PurePacket.Create(res).Serialize());
			Assert.Equal(PACKET_ID.PROTOCOL_GET_INVENTORY_DATAS_RES, (PACKET_ID)answer.pid);
			Res_GetInventoryData receivedRes = answer.GetPacket<Res_GetInventoryData>();
			Assert.Equal(3, receivedRes.inven_index);
			Assert.Equal(2001, receivedRes.inven_data[0].item_index);
			Assert.Equal(SkillType.HP, (SkillType)receivedRes.inven_data[0].items_skill[0].skill_index);
			Assert.Equal(7, receivedRes.inven_data[0].items_skill[0].skill_point);
			Assert.True(receivedRes.inven_data[0].items_socket[0].isfree);
		}

		[Fact]
		public void AnAnswerWithAnErrorCodeReadsBackItsCodeAndId()
		{
			Res_ItemSell res = new Res_ItemSell { error_code = (int)SERVER_ERROR.NO_MATERIAL };

			PurePacket answer = PurePacket.Deserialize(PurePacket.Create(res).Serialize());
			Assert.Equal(PACKET_ID.PROTOCOL_ITEM_SELL_RES, (PACKET_ID)answer.pid);
			// The answer is read as ResponseBase, as a caller would before knowing which response
			// came, and the error code still comes through.
			Assert.Equal(SERVER_ERROR.NO_MATERIAL, (SERVER_ERROR)answer.GetPacket<ResponseBase>().error_code);
		}
	}
}
