/*
 * Queues named messages from any thread and runs their handlers only when DealMessage is called,
 * usually on one thread that drains the queue. A handler comes from Register or, failing that,
 * from a Lua function named Game.On<name>Message, which is then cached in the map under that name.
 * Call wraps a delegate and its arguments as a "Call" message, so it runs later inside DealMessage
 * too.
 */
using LuaInterface;
using System.Collections;
using System.Collections.Generic;

public class MessageCenter
{
	protected static Dictionary<string, MessageFunc> map = new Dictionary<string, MessageFunc>();
	protected static Queue<MessageItem> quene = new Queue<MessageItem>();
	protected static readonly object critical = new object();
	/// <summary>
	/// Building the single instance runs the private constructor, which registers the "Call"
	/// handler; map is declared above, so it already exists by then.
	/// </summary>
	protected static MessageCenter inst = new MessageCenter();

	private MessageCenter()
	{
		// args[0] is the handler and args[1] its packed argument array, the shape Call below
		// produces.
		Register("Call", new MessageFunc(delegate (object[] args)
		{
			(args[0] as MessageFunc).Call(args[1] as object[]);
		}));
	}

	public static void Register(string msg, MessageFunc func)
	{
		lock (MessageCenter.critical)
		{
			// Registering a name again replaces its handler.
			MessageCenter.map[msg] = func;
		}
	}

	public static void Post(string msg, params object[] args)
	{
		lock (MessageCenter.critical)
		{
			MessageCenter.quene.Enqueue(new MessageItem(msg, args));
		}
	}

	public static void Call(MessageFunc func, params object[] args)
	{
		// params packs this as {func, args}, which the "Call" handler unpacks.
		MessageCenter.Post("Call", func, args);
	}

	public static void DealMessage()
	{
		while (MessageCenter.quene.Count > 0)
		{
			MessageFunc messageFunc = null;
			MessageItem messageItem = null;
			lock (MessageCenter.critical)
			{
				messageItem = MessageCenter.quene.Dequeue();
				if (!MessageCenter.map.ContainsKey(messageItem.msg))
				{
					// A name with no Lua function is not cached, so each such message repeats this
					// lookup and is then dropped.
					LuaFunction function = LuaFramework.LuaManager.GetFunction("Game.On" + messageItem.msg + "Message");
					if (function != null)
					{
						messageFunc = new MessageFunc(function);
						MessageCenter.map[messageItem.msg] = messageFunc;
					}
				}
				else
				{
					MessageCenter.map.TryGetValue(messageItem.msg, out messageFunc);
				}
			}
			if (messageFunc != null)
			{
				// The handler runs outside the lock, so other threads can keep posting while it
				// runs.
				messageFunc.Call(messageItem.args);
			}
		}
	}
}
