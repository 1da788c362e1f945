// Stand-in for PhotonStream (Photon PUN): the values a view writes in OnPhotonSerializeView and its copies read back in order.
using System.Collections.Generic;

public class PhotonStream
{
	readonly bool write;
	readonly List<object> values = new List<object>();
	int readIndex;

	internal PhotonStream(bool write)
	{
		this.write = write;
	}

	public bool isWriting { get { return write; } }

	public void SendNext(object obj)
	{
		values.Add(obj);
	}

	public object ReceiveNext()
	{
		if (readIndex >= values.Count)
			return null;
		return values[readIndex++];
	}
}
