/*
 * Key record that the loaders fill from the library, with display text chosen by key type.
 */
namespace NetUtilsInterop
{
    public class KeyInfo
    {
        public uint KeyId;
        public uint Workplace;
        public int KeyType;

        /// <summary>
        /// Type 2 shows the workplace number and type 3 a fixed label; any other type value throws
        /// instead of returning text.
        /// </summary>
        public override string ToString()
        {
            switch (KeyType)
            {
                case 2:
                    return string.Format("Ключ: {0}", this.Workplace);
                case 3:
                    return "Этот компьютер";
                default:
                    throw new System.Exception("Неизвестный тип ключа.");
            }
        }
    }
}
