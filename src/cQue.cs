namespace galreNo
{
    /// <summary>
    /// Fixed-size FIFO queue of bytes. push and pop take one lock, so one thread may push
    /// while another pops.
    /// </summary>
    class cQue
    {
        byte[] _buf;
        int _head;
        int _count;

        public cQue(int size)
        {
            _buf = new byte[size];
        }

        /// <summary>
        /// Number of bytes waiting to be popped.
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
        }

        /// <summary>
        /// Adds a byte at the back; a full queue keeps what it holds and drops the new byte.
        /// </summary>
        public void push(byte b)
        {
            lock (_buf)
            {
                if (_count < _buf.Length)
                    _buf[(_head + _count++) % _buf.Length] = b;
            }
        }

        /// <summary>
        /// Takes the oldest byte off; an empty queue gives 0 and stays empty.
        /// </summary>
        public byte pop()
        {
            lock (_buf)
            {
                if (_count == 0)
                    return 0;

                byte b = _buf[_head];
                _head = (_head + 1) % _buf.Length;
                _count--;
                return b;
            }
        }
    }
}
