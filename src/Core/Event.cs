using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// One thing that happened in the battle, in the order it happened. Monsters are named by uid
	/// (MonsterInfo._id). Which fields are set depends on type:
	/// Move: invoker, from, pos (destination), speed (distance per tick).
	/// AddBattleFrame: id, invoker, target, frame.
	/// LaunchSkill: id, invoker, skillType, skillMarkType, from, pos (target position).
	/// ExecuteSkill: id, invoker, from, pos, applyTargetType, applyAreaWidth, applyAreaHeight.
	/// CancelSkill: id, invoker.
	/// StateAdd: id, invoker (who caused it), target, stateType, keepTick. StateRemove: target, stateType.
	/// Die: target, invoker (the killer, may be empty). Spawn, Despawn: target, pos.
	/// WarpTeleport, WarpPush, WarpPull: invoker, target, from, pos.
	/// GameOver: winTeamFlag (-1 for a draw).
	/// </summary>
	public class Event
	{
		public BattleEventType type;
		public int tick;
		public int id;
		public string invoker;
		public string target;
		public int skillType;
		public int skillMarkType;
		public Vec2 from;
		public Vec2 pos;
		public float speed;
		public int applyTargetType;
		public int applyAreaWidth;
		public int applyAreaHeight;
		public int stateType;
		public int keepTick;
		public int winTeamFlag;
		public Frame frame;

		public Event()
		{
			id = -1;
			from = Vec2.Zero;
			pos = Vec2.Zero;
			winTeamFlag = -1;
		}
	}

	/// <summary>
	/// What Monster.getProtocol returns: it turns the simulation's calls into Events and keeps them
	/// until the world hands them out with takeEvents.
	/// </summary>
	public class Protocol
	{
		private readonly BattleWorld _world;
		private List<Event> _events = new List<Event>();

		public Protocol(BattleWorld world)
		{
			_world = world;
		}

		public List<Event> takeEvents()
		{
			List<Event> ret = _events;
			_events = new List<Event>();
			return ret;
		}

		private Event add(BattleEventType type, int id, Monster invoker, Monster target)
		{
			Event e = new Event();
			e.type = type;
			e.tick = _world.accumTick;
			e.id = id;
			e.invoker = invoker != null ? invoker.getUid() : null;
			e.target = target != null ? target.getUid() : null;
			_events.Add(e);
			return e;
		}

		public void onMonsterAddBattleFrame(Frame frame)
		{
			if (frame.defender != null)
			{
				frame.hp = frame.defender.getCurHp();
				frame.maxHp = frame.defender.getMaxHp();
			}
			add(BattleEventType.AddBattleFrame, frame.eventId, frame.invoker, frame.target).frame = frame;
		}

		public void onMonsterMove(Monster body, Vec2 from, Vec2 to, float speed)
		{
			Event e = add(BattleEventType.Move, -1, body, null);
			e.from = from;
			e.pos = to;
			e.speed = speed;
		}

		public void onMonsterLaunchSkill(int eventId, int skillType, int skillMarkType, Monster body, Vec2 targetPos)
		{
			Event e = add(BattleEventType.LaunchSkill, eventId, body, null);
			e.skillType = skillType;
			e.skillMarkType = skillMarkType;
			e.from = body.getPos();
			e.pos = targetPos;
		}

		public void onMonsterExecuteSkill(int eventId, Monster body, Vec2 targetPos, Vec2 bodyPos, int applyTargetType, int applyAreaWidth, int applyAreaHeight)
		{
			Event e = add(BattleEventType.ExecuteSkill, eventId, body, null);
			e.from = bodyPos;
			e.pos = targetPos;
			e.applyTargetType = applyTargetType;
			e.applyAreaWidth = applyAreaWidth;
			e.applyAreaHeight = applyAreaHeight;
		}

		public void onMonsterCancelSkill(int eventId, Monster body)
		{
			add(BattleEventType.CancelSkill, eventId, body, null);
		}

		public void onMonsterStateAdd(int eventId, Monster body, int type, int keepTick, Monster invoker)
		{
			Event e = add(BattleEventType.StateAdd, eventId, invoker, body);
			e.stateType = type;
			e.keepTick = keepTick;
		}

		public void onMonsterStateRemove(Monster body, int type)
		{
			add(BattleEventType.StateRemove, -1, null, body).stateType = type;
		}

		public void onMonsterDie(Monster body, Monster killer)
		{
			add(BattleEventType.Die, -1, killer, body).pos = body.getPos();
		}

		public void onMonsterSpawn(Monster body)
		{
			add(BattleEventType.Spawn, -1, null, body).pos = body.getPos();
		}

		public void onMonsterDespawn(Monster body)
		{
			add(BattleEventType.Despawn, -1, null, body).pos = body.getPos();
		}

		public void onMonsterWarp(int warpType, Monster invoker, Monster body, Vec2 from, Vec2 to)
		{
			BattleEventType type = BattleEventType.WarpTeleport;
			if (warpType == MonsterWarpType.Push)
			{
				type = BattleEventType.WarpPush;
			}
			else if (warpType == MonsterWarpType.Pull)
			{
				type = BattleEventType.WarpPull;
			}
			Event e = add(type, -1, invoker, body);
			e.from = from;
			e.pos = to;
		}

		public void onGameOver(int winTeamFlag)
		{
			add(BattleEventType.GameOver, -1, null, null).winTeamFlag = winTeamFlag;
		}
	}
}
