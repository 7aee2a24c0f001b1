namespace CommonDtmFunctions.ImportExport
{
    /// <summary>
    /// This enum is used to identify the compatibility parameters .
    /// This should always be update based
    /// on the compatibility parameters.
    /// </summary>
    public enum CompatibilityEnum
    {
        /// <summary>
        ///  PN0
        /// </summary>
        PN0 = 0,

        /// <summary>
        ///  PN1
        /// </summary>
         PN1  = 1 ,

        /// <summary>
        ///  SPN
        /// </summary>
         SPN = 2 ,

        /// <summary>
        ///  SFE1
        /// </summary>
         SFE1    = 3 ,  

        /// <summary>
        ///  SFE2
        /// </summary>
         SFE2     = 4 ,

        /// <summary>
        ///  SFE3
        /// </summary>
         SFE3     = 5 ,   

        /// <summary>
        ///  SFE4
        /// </summary>
         SFE4     = 6 ,   

        /// <summary>
        ///  VGP
        /// </summary>
         VGP      = 7 ,        

        /// <summary>
        ///  VFDC
        /// </summary>
         VFDC     = 8 ,

        /// <summary>
        ///  C1CT
        /// </summary>
         C1CT     = 9 ,    

        /// <summary>
        ///  CTVU
        /// </summary>
         CTVU     = 10 ,  

        /// <summary>
        ///  NCV
        /// </summary>
         NCV      = 11 ,

        /// <summary>
        ///  VCAL
        /// </summary>
         VCAL     = 12 ,  

        /// <summary>
        ///  PWVU
        /// </summary>
         PWVU     = 13 ,  

        /// <summary>
        ///  PWT
        /// </summary>
         PWT      = 14 , 

        /// <summary>
        ///  O1CT
        /// </summary>
         O1CT     = 15 ,  

        /// <summary>
        ///  O1CG
        /// </summary>
         O1CG     = 16 ,  

        /// <summary>
        ///  O2CT
        /// </summary>
         O2CT     = 17 ,  

        /// <summary>
        ///  O2CG
        /// </summary>
         O2CG     = 18 ,  

        /// <summary>
        ///  CODA
        /// </summary>
         CODA     = 19 ,  

        /// <summary>
        ///  CODB
        /// </summary>
         CODB     = 20 ,  

        /// <summary>
        ///  CODC
        /// </summary>
         CODC     = 21 ,   

        /// <summary>
        ///  OCCT
        /// </summary>
         OCCT     = 22 ,   
    }
}
