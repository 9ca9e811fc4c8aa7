namespace SmartClient.Backdoor
{
    /// <summary>
    /// Keys of the launch JSON kept in SharedVariable.
    /// </summary>
    public static class SharedVarKeys
    {
        /// <summary>单位编码</summary>
        public const string DWBM = "DWBM";

        /// <summary>工号</summary>
        public const string GH = "GH";
    }
}
