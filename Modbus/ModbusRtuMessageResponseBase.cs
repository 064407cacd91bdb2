/*
 * Base for read replies. The address and function start as placeholder zeros that UnPack
 * overwrites, followed by a byte count field unless a payload list is given instead; Value gives
 * the decoded reading.
 */
using System.Collections.Generic;

using ProtocolHelper.DataFieldTypes;

namespace Modbus
{
    public abstract class ModbusRtuMessageResponseBase : ModbusRtuMessageBase
    {
        protected ModbusRtuMessageResponseBase() : base(0, 0)
        {
            // The field initializer below runs before the base constructor, so _byteCount is
            // already set here.
            this.FieldList.Add(_byteCount);
        }

        /// <summary>
        /// The given fields take the place of the byte count.
        /// </summary>
        protected ModbusRtuMessageResponseBase(IEnumerable<IDataField> payload) : base(0, 0)
        {
            this.FieldList.AddRange(payload);
        }

        public override int ExpectedResponseLength()
        {
            // Fixed at 4 whatever the payload.
            return ModbusRtuMessageBase.MessageBaseOverhead;//4
        }

        public abstract double Value { get; }

        private readonly ByteDataField _byteCount = new ByteDataField();
    }
}
