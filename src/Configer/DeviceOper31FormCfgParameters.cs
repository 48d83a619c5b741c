/*
 * Holds seventeen settings, all stored as strings. Each public property reads and writes its own
 * private field with no checks, conversion or side effects. Nothing in the class ties one setting
 * to another, so any link between settings is for the code that fills and reads the object to
 * keep. Every value starts as null because the class has no constructor or initializer.
 */
namespace QRCode_Reader.Configer
{
    public class DeviceOper31FormCfgParameters
    {
        /// <summary>
        /// Like every backing field here, this one is null until set and comes back exactly as last
        /// assigned; empty or malformed text is accepted without complaint.
        /// </summary>
        private string cpuAid;
        public string CpuAid
        {
            set { this.cpuAid = value; }
            get { return this.cpuAid; }
        }
        private string cpuFid;
        public string CpuFid
        {
            set { this.cpuFid = value; }
            get { return this.cpuFid; }
        }
        private string cpuKid;
        public string CpuKid
        {
            set { this.cpuKid = value; }
            get { return this.cpuKid; }
        }
        /// <summary>
        /// Key text is held as a plain string for the object's lifetime, and its length and format
        /// are not checked here.
        /// </summary>
        private string cpuKey;
        public string CpuKey
        {
            set { this.cpuKey = value; }
            get { return this.cpuKey; }
        }
        /// <summary>
        /// Block and byte positions are kept as text, not numbers, so each reader must parse them
        /// and handle a non-numeric value itself.
        /// </summary>
        private string mfStartBlock;
        public string MfStartBlock
        {
            set { this.mfStartBlock = value; }
            get { return this.mfStartBlock; }
        }
        private string mfStartByte;
        public string MfStartByte
        {
            set { this.mfStartByte = value; }
            get { return this.mfStartByte; }
        }
        private string mfKey;
        public string MfKey
        {
            set { this.mfKey = value; }
            get { return this.mfKey; }
        }
        private string priorSelect;
        public string PriorSelect
        {
            set { this.priorSelect = value; }
            get { return this.priorSelect; }
        }
        private string readCardMode;
        public string ReadCardMode
        {
            set { this.readCardMode = value; }
            get { return this.readCardMode; }
        }
        /// <summary>
        /// The IsRead settings are strings rather than bool, so whatever text means on or off is a
        /// convention shared by the code that writes them and the code that reads them.
        /// </summary>
        private string isReadCpu;
        public string IsReadCpu
        {
            set { this.isReadCpu = value; }
            get { return this.isReadCpu; }
        }
        private string cpuSelect;
        public string CpuSelect
        {
            set { this.cpuSelect = value; }
            get { return this.cpuSelect; }
        }
        private string isReadMf;
        public string IsReadMf
        {
            set { this.isReadMf = value; }
            get { return this.isReadMf; }
        }
        private string mfSelect;
        public string MfSelect
        {
            set { this.mfSelect = value; }
            get { return this.mfSelect; }
        }
        private string isReadSf;
        public string IsReadSf
        {
            set { this.isReadSf = value; }
            get { return this.isReadSf; }
        }
        private string sfSelect;
        public string SfSelect
        {
            set { this.sfSelect = value; }
            get { return this.sfSelect; }
        }
        private string isRead15693;
        public string IsRead15693
        {
            set { this.isRead15693 = value; }
            get { return this.isRead15693; }
        }
        private string i5693Select;
        public string I5693Select
        {
            set { this.i5693Select = value; }
            get { return this.i5693Select; }
        }
    }
}
