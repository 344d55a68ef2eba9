namespace bralalix
{
    public partial class PCMPlayDriver
    {
        unsafe private void mem_free()
        {
            void* heap = Module.GetProcessHeap();
            for (int i = 0; i < this.m_buffer_block_num; i++)
            {
                Module.HeapFree(heap, 0u, (void*)this.m_pwh[i]);
            }
            Module.HeapFree(heap, 0u, (void*)this.m_pwh);
            return;
        }
    }
}
