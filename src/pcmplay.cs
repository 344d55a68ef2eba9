/*
 * Allocates the device's format, an array of wave headers and their data blocks, then opens the
 * output device. mem_free releases the headers and their array, and relies on m_buffer_block_num
 * still matching the count that create allocated.
 */
using System.Runtime.InteropServices;

namespace bralalix
{
    public partial class PCMPlayDriver
    {
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool create(uint device_id, int channels, int samples_per_sec, int bits_per_sample, int buffer_block_num, int block_size)
        {
            bool result;
            this.m_wfx = (tWAVEFORMATEX*)Module.@new((uint)sizeof(tWAVEFORMATEX));
            this.m_wfx->set_pcm(channels, samples_per_sec, bits_per_sample);
            this.m_buffer_block_num = buffer_block_num;
            this.m_block_size = block_size;
            this.m_write_buffer = 0;
            void* heap = Module.GetProcessHeap();
            // Flag 8 is HEAP_ZERO_MEMORY, so the header pointers start out null.
            this.m_pwh = (wavehdr_tag**)Module.HeapAlloc(heap, 8u, (uint)(sizeof(wavehdr_tag*) * buffer_block_num));
            for (int i = 0; i < buffer_block_num; i++)
            {
                // One allocation holds the header and, right after it, its block_size data bytes,
                // so 4096 bytes of audio sit behind each header.
                wavehdr_tag* header = (wavehdr_tag*)Module.HeapAlloc(heap, 8u, (uint)(sizeof(wavehdr_tag) + block_size));
                // header + 1 points just past the header struct, into the trailing data area of
                // the same allocation.
                header->lpData = (sbyte*)(header + 1);
                header->dwBufferLength = (uint)block_size;
                this.m_pwh[i] = header;
            }
            this.m_hwo = (HWAVEOUT__**)Module.@new((uint)sizeof(HWAVEOUT__*));
            // waveOutOpen returns 0 on success, and the three zero arguments open the device with
            // no callback.
            result = Module.waveOutOpen(this.m_hwo, device_id, this.m_wfx, 0u, 0u, 0u) == 0u;
            return(result);
        }

        unsafe private void mem_free()
        {
            void* heap = Module.GetProcessHeap();
            for (int i = 0; i < this.m_buffer_block_num; i++)
            {
                // Freeing a header also frees its data block, because both share one allocation.
                Module.HeapFree(heap, 0u, this.m_pwh[i]);
            }
            // The pointer array is freed last, since the loop above reads it.
            Module.HeapFree(heap, 0u, this.m_pwh);
            return;
        }
    }
}
