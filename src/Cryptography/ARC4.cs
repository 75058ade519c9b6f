/*
 * Implements the RC4 stream cipher. The constructor runs the key schedule to mix the key into a
 * 256-byte permutation, and each Process call XORs bytes with the next keystream bytes. Because
 * state, x and y persist between calls, successive calls continue one keystream. Running the same
 * calls again with the same key restores the original data.
 */
namespace Cryptography
{
    public class ARC4
    {
        readonly byte[] state = null;
        /// <summary>
        /// x and y are the keystream indices. Byte arithmetic wraps them modulo 256, so no explicit
        /// bounds checks are needed.
        /// </summary>
        byte x;
        byte y;

        public ARC4(byte[] key)
        {
            this.state = new byte[256];
            this.y = this.x = 0;
            this.KeySetup(key);
        }

        public int Process(byte[] buffer, int start, int count)
        {
            // Output overwrites the input range, and the count is returned unchanged.
            return InternalTransformBlock(buffer, start, count, buffer, start);
        }

        private void KeySetup(byte[] key)
        {
            byte index1 = 0;
            byte index2 = 0;

            for (int counter = 0; counter < 256; counter++)
            {
                state[counter] = (byte)counter;
            }

            x = 0;
            y = 0;

            for (int counter = 0; counter < 256; counter++)
            {
                // The byte cast reduces the sum modulo 256; for example, 200 + 100 + 0 gives 44.
                index2 = (byte)((key[index1] + state[counter] + index2));

                byte tmp = state[counter];
                state[counter] = state[index2];
                state[index2] = tmp;

                // Cycles through the key bytes; with a 5-byte key it reads 0..4, 0..4 and so on.
                index1 = (byte)((index1 + 1) % key.Length);
            }
        }

        private int InternalTransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            for (int counter = 0; counter < inputCount; counter++)
            {
                x += 1;
                y = (byte)(state[x] + y);

                byte tmp = state[x];
                state[x] = state[y];
                state[y] = tmp;

                byte xorIndex = (byte)(state[x] + (state[y]));
                outputBuffer[outputOffset + counter] = (byte)(inputBuffer[inputOffset + counter] ^ state[xorIndex]);
            }
            return inputCount;
        }

    }
}
