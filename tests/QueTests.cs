/*
 * Checks that cQue keeps order when its ring wraps, drops pushes once full and gives 0 when empty.
 */
using galreNo;
using Xunit;

namespace melroTix
{
    public class QueTests
    {
        [Fact]
        public void keepsFifoOrderAcrossWrapAndDropsWhenFull()
        {
            cQue q = new cQue(3);
            q.push(1);
            q.push(2);
            Assert.Equal(1, q.pop());
            q.push(3);
            // Trace with a capacity of 3: after one pop the head is 1, 3 goes to index 2 and 4
            // wraps to index 0. That makes the count 3, so 5 is dropped.
            q.push(4);
            q.push(5);
            Assert.Equal(3, q.Count);
            Assert.Equal(2, q.pop());
            Assert.Equal(3, q.pop());
            Assert.Equal(4, q.pop());
            Assert.Equal(0, q.pop());
            Assert.Equal(0, q.Count);
        }
    }
}
