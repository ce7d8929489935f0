namespace MyCode
{
    /// <summary>
    /// One message between the network threads and the main thread: its kind (xieyi), sub-kind
    /// and decoded object. An empty one carries nothing.
    /// </summary>
    public struct SysRpc
    {
        public bool empty;
        public ushort xieyi;
        public ushort subxieyi;
        public object rpcobject;

        public SysRpc(bool _empty) : this()
        {
            empty = _empty;
        }
        public SysRpc(bool _empty, ushort _xieyi, object _rpcobject) : this(_empty, _xieyi, 0, _rpcobject)
        {
        }
        public SysRpc(bool _empty, ushort _xieyi, ushort _subxieyi, object _rpcobject)
        {
            empty = _empty;
            xieyi = _xieyi;
            subxieyi = _subxieyi;
            rpcobject = _rpcobject;
        }
    }

    /// <summary>
    /// Kinds and sub-kinds of the messages, as NetNew's receive switch decodes them.
    /// </summary>
    public class RpcSendBase
    {
        public enum RpcType : byte
        {
            Register = 0,
            other = 2,
            Disconnect = 3,
            PurchRebackd = 4,
            MessageBroad = 5,
            StagePackage = 6,
            Car = 7,
        }
        public enum SubType : ushort
        {
            Register = 0,
            CarryBag = 1,
        }
        public enum SubStagePackage : ushort
        {
            SetMoney = 1,
            ActionInfo = 2,
        }
        public enum CarSub : ushort
        {
            Information = 0,
            CarRadio = 1,
        }
    }
}
