using System;
using System.Runtime.InteropServices;

namespace RALTATRA.SDK.UCBioBSP
{
    public partial class UCBioAPI
    {
        #region API_Function
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_Init(
            out uint hUCBioBSP //!< The opaque handle value [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_InitEx(
            out uint hUCBioBSP //!< The opaque handle value [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_Terminate(
            uint hHandle //!< The opaque handle value.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetVersion(
            uint		  hHandle,  //!< The opaque handle value.						
            Type.VERSION* pVersion  //!< The version information of current BSP module [out]
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetInitInfo(
            uint hHandle,             //!< The opaque handle value.				
            byte nStructureType,      //!< The data structure type.						
            void* pInitInfo           //!< The pointer of information structure.		
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SetInitInfo(
            uint hHandle,             //!< The opaque handle value.					
            byte nStructureType,      //!< The data structure type.					
            void* pInitInfo           //!< The pointer of information structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_EnumerateDevice(
            uint						hHandle,			//!< The opaque handle value.									
            uint*						pNumDevice,			//!< A pointer to variable that contains the number of devices available [out].
            short**						ppDeviceID,			//!< The device ID array, which contains connected devices' ID [out].
            _UCBioAPI_DEVICE_INFO_EX**	ppDeviceInfoEx		//!< The device extend information array, which contains connected devices' extend information [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_EnumerateDeviceEx(
            uint						hHandle,			    //!< The opaque handle value.
            uint*						pNumDevice,			    //!< A pointer to variable that contains the number of devices available [out].
            short**						ppDeviceID,				//!< The device ID array, which contains connected devices' ID [out].
            _UCBioAPI_DEVICE_INFO_EX**	ppDeviceInfoEx,			//!< The device extend information array, which contains connected devices' extend information [out].
            uint						nReserved,				//!< Currently not used.
            void*						pReserved				//!< Currently not used. 
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_OpenDevice(
            uint		hHandle,     //!< The opaque handle value.					
            short		nDeviceID    //!< The device ID to open.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_OpenDeviceEx(
            uint	hHandle,	    //!< The opaque handle value.
            short	nDeviceID,	    //!< The device ID to open.
            uint	nReserved,	    //!< Currently not used.
            void*	pReserved       //!< Currently not used.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_CloseDevice(
            uint		hHandle,     //!< The opaque handle value.					
            short		nDeviceID	//!< The device ID to close.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetDeviceInfo(
            uint		hHandle,     //!< The opaque handle value.					
            short		nDeviceID,	 //!< The device ID to control.					
            byte		nStructureType,    //!< The data structure type.					
            void*		pDeviceInfo	 //!< The pointer of information structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SetDeviceInfo(
            uint		hHandle,			//!< The opaque handle value.					
            short		nDeviceID,			//!< The device ID to control.					
            byte		nStructureType,		//!< The data structure type.					
            void*		pDeviceInfo			//!< The pointer of information structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_AdjustDevice(
            uint		        hHandle,	//!< The opaque handle value.					
            _UCBioAPI_WINDOW_OPTION*	pWindowOption //!< A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern short UCBioAPI_GetOpenedDeviceID(
            uint		hHandle
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_CheckFinger(
            uint hHandle,   //!< The opaque handle value.					
            int* bExistFinger //!< A pointer that indicates whether a finger is on the sensor.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_FreeFIRHandle(
            uint hFIR //!< The opaque handle value.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetFIRFromHandle(
            uint			hFIR, //!< The opaque handle value.
            _UCBioAPI_FIR*	pFIR  //!< A pointer to FIR.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetHeaderFromHandle(
            uint				hFIR, //!< The opaque handle value.
            Type.FIR_HEADER* pHeader //!< A pointer to a memory block to receive the header of FIR.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetExtendedFIRFromHandle(
            uint	hFIR,			//!< The opaque handle value.
            void*	pFIR,			//!< A pointer to FIR.
            uint	Format			//!< Specifies a format of FIR.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetExtendedHeaderFromHandle(
            uint	hFIR,			//!< The opaque handle value.
            void*	pHeader,		//!< A pointer to a memory block to receive the header of FIR.
            uint	Format			//!< Specifies a format of FIR
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FreeFIR(
            void*	pFIR			//!< A pointer to BSP FIR.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FreePayload(
            _UCBioAPI_FIR_PAYLOAD* pPayload //!< A pointer to the UCBIOAPI_FIR_PAYLOAD structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetTextFIRFromHandle(
            uint				    hFIR,		 //!< The opaque handle value.			
            _UCBioAPI_FIR_TEXTENCODE* pTextFIR,	 //!< A pointer to UCBIOAPI_FIR_TEXTENCODE structure [out].		
            int						bIsWide		 //!< Specifies whether the character is Unicode. 			
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetExtendedTextFIRFromHandle(
            uint hFIR, //!< The opaque handle value.			
            _UCBioAPI_FIR_TEXTENCODE* pTextFIR, //!< A pointer to UCBIOAPI_FIR_TEXTENCODE structure [out].		
            int bIsWide, //!< Specifies whether the character is Unicode.
            uint Format //!< FIR format
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FreeTextFIR(
            _UCBioAPI_FIR_TEXTENCODE* pTextFIR //!< A pointer to UCBIOAPI_FIR_TEXTENCODE structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_Capture(
            uint						hHandle,		//!< The opaque handle value.
            ushort						nPurpose,		//!< Specifies the purpose of the capturing [out].
            uint*						phCapturedFIR,	//!< A pointer to the captured FIR [out].
            int							nTimeout,		//!< Sets the timeout (in milliseconds). 
            uint*						phAuditData,	//!< A pointer to the AUDIT_DATA handle that have to be used.
            _UCBioAPI_WINDOW_OPTION* pWindowOption	//!< A pointer to UCBIOAPI_WINDOW_OPTION structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_Process(
            uint							hHandle,			//!< The opaque handle value.
            _UCBioAPI_INPUT_FIR*	    piCapturedFIR,	//!< A pointer to an UCBIOAPI_INPUT_FIR structure.
            uint*							phProcessedFIR		//!< A pointer to the Processed FIR [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_CreateTemplate(
            uint							hHandle,			//!< The opaque handle value.
            _UCBioAPI_INPUT_FIR*	    piCapturedFIR,		//!< A pointer to an UCBIOAPI_INPUT_FIR structure containing CapturedFIR.
            _UCBioAPI_INPUT_FIR*	    piStoredTemplate,	//!< A pointer to an UCBIOAPI_INPUT_FIR structure containing StoredTemplate.
            uint*							phNewTemplate,		//!< The opaque handle of NewTemplate [out].
            _UCBioAPI_FIR_PAYLOAD* pPayload			//!< A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_VerifyMatch(
            uint							hHandle,			//!< The opaque handle value.					
            _UCBioAPI_INPUT_FIR*	    piProcessedFIR,		//!< A pointer to UCBIOAPI_INPUT_FIR structure containing ProcessedFIR.
            _UCBioAPI_INPUT_FIR*	    piStoredTemplate,	//!< A pointer to UCBIOAPI_INPUT_FIR structure containing StoredTemplate.
            int*							pbResult,			//!< A pointer to match result [out].
            _UCBioAPI_FIR_PAYLOAD* pPayload			//!< A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_VerifyMatchEx(
            uint							hHandle,			//!< The opaque handle value.					
            _UCBioAPI_INPUT_FIR*	    piProcessedFIR,		//!< A pointer to UCBIOAPI_INPUT_FIR structure containing ProcessedFIR.
            _UCBioAPI_INPUT_FIR*	    piStoredTemplate,	//!< A pointer to UCBIOAPI_INPUT_FIR structure containing StoredTemplate.
            int*							pbResult,			//!< A pointer to match result [out].
            _UCBioAPI_FIR_PAYLOAD*  pPayload,			//!< A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data [out].
            void*							pMatchOption 		//!< A pointer to UCBIOAPI_MATCH_OPTION structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_Enroll(
            uint							hHandle,			//!< The opaque handle value.					
            _UCBioAPI_INPUT_FIR*	    piStoredTemplate,	//!< A pointer to an UCBIOAPI_INPUT_FIR structure containing StoredTemplate to check for duplication [out].
            uint*							phNewTemplate,		//!< The opaque handle of the NewTemplate [out].
            _UCBioAPI_FIR_PAYLOAD*  pPayload,			//!< A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data.
            int								nTimeout,			//!< Sets the timeout (in milliseconds).
            uint*							phAuditData,		//!< The opaque handle of the AuditData will be created.
            _UCBioAPI_WINDOW_OPTION* pWindowOption		//!< A pointer to UCBIOAPI_WINDOW_OPTION structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_Verify(
            uint							hHandle,			//!< The opaque handle value.					
            _UCBioAPI_INPUT_FIR*	    piStoredTemplate,	//!< A pointer to UCBIOAPI_INPUT_FIR structure containing StoredTemplate.
            int*							pbResult,			//!< A pointer to match result. Value is TRUE when matched [out].
            _UCBioAPI_FIR_PAYLOAD*  pPayload,			//!< A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data [out].
            int								nTimeout,			//!< Sets the timeout (in milliseconds).
            uint*							phAuditData,		//!< The opaque handle of the AuditData will be created.
            _UCBioAPI_WINDOW_OPTION* pWindowOption		//!< A pointer to UCBIOAPI_WINDOW_OPTION structure.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe int UCBioAPI_SetSkinResource(
            char* szResPath
            );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int UCBioAPI_SetTemplateFormat(
            uint hHandle,
            uint TemplateFormat
            );
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int UCBioAPI_SetLiveDetectLevel(
            uint hHandle,
            uint LiveDetectLevel
            );
        
        #endregion

        #region Constructor/Destructor

        public UCBioAPI()
        {
            m_dwResult = UCBioAPI_Init(out m_hUCBioBSP);
        }
        ~UCBioAPI()
        {
            if (m_hUCBioBSP != 0)
            {
                UCBioAPI_Terminate(m_hUCBioBSP);
            }
        }

        #endregion
        #region Members
        internal uint m_hUCBioBSP;
        internal uint m_dwResult;
        #endregion

        //Others
        #region SetSkinResource
        public unsafe Boolean SetSkinResource(
            string szResPath
            )
        {
            int retVal = 0;
            IntPtr iSzResPath = Marshal.StringToHGlobalAnsi(szResPath);
            retVal = UCBioAPI_SetSkinResource((char*)iSzResPath);
            Marshal.FreeHGlobal(iSzResPath);

            if (retVal == 0)
            {
                return false;
            }
            return true;

        }

        #endregion

        #region UCBioBSP Common Functions
        #region GetVersion
        public unsafe uint GetVersion(
            out Type.VERSION Version				//!< The version information of current BSP module [out].
        )
        {
            uint result = 0;

            Type.VERSION tmpVersion = new Type.VERSION();
            result = UCBioAPI_GetVersion(m_hUCBioBSP, &tmpVersion);
            Version = tmpVersion;

            return result;
        }

        #endregion
        #region GetInitInfo
        public unsafe uint GetInitInfo(
            out Type.INIT_INFO_0 InitInfo			//!< The information structure [out].
        )
        {
            uint result = 0;

            Type.INIT_INFO_0 tmpInitInfo = new Type.INIT_INFO_0();
            tmpInitInfo.StructureType = 0;
            result = UCBioAPI_GetInitInfo(m_hUCBioBSP, 0, &tmpInitInfo);
            InitInfo = tmpInitInfo;

            return result;
        }

        #endregion
        #region SetInitInfo
        public unsafe uint SetInitInfo(
            Type.INIT_INFO_0 InitInfo				//!< The information structure.
        )
        {
            Type.INIT_INFO_0 tmpInitInfo = InitInfo;
            tmpInitInfo.StructureType = 0;
            return UCBioAPI_SetInitInfo(m_hUCBioBSP, 0, &tmpInitInfo);
        }

        #endregion
        #region EnumerateDevice
        
        /// <summary>
        /// Enumerate the connected devices and retrieves information about available devices.
        /// <para>Thus, the application can retrieve the devices' ID and extend information.</para>
        /// </summary>
        /// <remarks>
        /// Because the returned handle is related to the opaque handle value, the arrays are freed when UCBioAPI_Terminate is called, 
        /// or the device enumerate again.
        /// </remarks>
        /// <param name="NumDevice">[out]		A variable that contains the number of devices available.</param>
        /// <param name="DeviceID">[out]		The device ID array, which contains connected devices' ID.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint EnumerateDevice(
            out uint NumDevice,					
            out short[] DeviceID		
        )
        {
            Type.DEVICE_INFO_EX[] DeviceInfoEx;
            return EnumerateDevice(
                out NumDevice,
                out DeviceID,
                out DeviceInfoEx
                );
        }

        /// <summary>
        /// Enumerate the connected devices and retrieves information about available devices.
        /// <para>Thus, the application can retrieve the devices' ID and extend information.</para>
        /// </summary>
        /// <remarks>
        /// Because the returned handle is related to the opaque handle value, the arrays are freed when UCBioAPI_Terminate is called, 
        /// or the device enumerate again.
        /// </remarks>
        /// <param name="NumDevice">[out]		A variable that contains the number of devices available.</param>
        /// <param name="DeviceID">[out]		The device ID array, which contains connected devices' ID.</param>
        /// <param name="DeviceInfoEx">[out]	The device extend information array, which contains connected devices' extend information.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint EnumerateDevice(
            out uint										NumDevice,			
            out short[]                                     DeviceID,			
            out Type.DEVICE_INFO_EX[]						DeviceInfoEx		
        )
        {
            return EnumerateDeviceEx(
                out NumDevice,
                out DeviceID,
                out DeviceInfoEx,
                0
                );
        }

        #endregion
        #region OpenDevice
        /// <summary>
        /// Setup the device specified by DeviceID.
        /// </summary>
        /// <param name="DeviceID">
        /// The device ID to open.
		/// <para>When DeviceID is DEVICE_ID_AUTO, it is automatically opened. Priority of opening is in the order of series device, SmartCard reader, and Normal device.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
		public uint OpenDevice(
			short DeviceID
		)
        {
            return UCBioAPI_OpenDevice(
                m_hUCBioBSP,
                DeviceID
            );
        }

        #endregion
        #region OpenDeviceEx
        /// <summary>
        /// Setup the device specified by DeviceID.
        /// </summary>
        /// <remarks>
        /// Use DEVICE_ID_AUTO instead of DeviceID when you want
        /// to open the device automatically, so that the SDK can find and open available device automatically.
        /// If the number of available device is more than one, the SDK finds the device according to the priority 
        /// and opens the device of the most high priority.
        /// <para>Priority of opening</para>
        /// <para>Three types of fingerprint reader are categorized with their priority of opening.</para>
        /// <para>Series type fingerprint reader -> Smartcard reader -> Normal reader</para>
        /// </remarks>
        /// <param name="DeviceID">
        /// The device ID to open.
        /// <para>When DeviceID is DEVICE_ID_AUTO, it is automatically opened.</para>
        /// </param>
        /// <param name="nReserved">
        /// Reserved for future use. Must be zero(0).
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint OpenDeviceEx(
            short DeviceID,
            uint nReserved
        )
        {
            return UCBioAPI_OpenDeviceEx(
                m_hUCBioBSP,
                DeviceID,
                nReserved,
                null
                );
        }

        #endregion
        #region CloseDevice
        public uint CloseDevice(
            short DeviceID			//!< The device ID to close.
        )
        {
            return UCBioAPI_CloseDevice(
                m_hUCBioBSP,
                DeviceID
                );
        }

        #endregion
        #region Get / SetDeviceInfo
        /// <summary>
        /// Gets the device information for the specified DeviceID.
        /// </summary>
        /// <param name="DeviceID">The device id to control.</param>
        /// <param name="DeviceInfo">[out] The information structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint GetDeviceInfo(
            short DeviceID,			
            out Type.DEVICE_INFO_0 DeviceInfo
        )
        {
            uint result = 0;

            Type.DEVICE_INFO_0 tmpDeviceInfo = new Type.DEVICE_INFO_0();
            tmpDeviceInfo.StructureType = 0;
            result = UCBioAPI_GetDeviceInfo(m_hUCBioBSP, DeviceID, 0, &tmpDeviceInfo);
            DeviceInfo = tmpDeviceInfo;

            return result;
        }

        /// <summary>
        /// Sets the device information for the specified DeviceID.
        /// </summary>
        /// <param name="DeviceID">The device id to control.</param>
        /// <param name="DeviceInfo">The information structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint SetDeviceInfo(
            short DeviceID,			
            Type.DEVICE_INFO_0 DeviceInfo
        )
        {
            Type.DEVICE_INFO_0 tmpDeviceInfo = DeviceInfo;
            tmpDeviceInfo.StructureType = 0;
            return UCBioAPI_SetDeviceInfo(m_hUCBioBSP, DeviceID, 0, &tmpDeviceInfo);
        }

        #endregion
        #region GetOpenedDeviceID

        /// <summary>
        /// Gets the opened device ID.
        /// </summary>
        /// <returns>
        /// The device ID that is opened. <para>If the device is not opened, the device ID is DEVICE_ID_NONE.</para>
        /// </returns>
        public short GetOpenedDeviceID()
        {
            return UCBioAPI_GetOpenedDeviceID(
                m_hUCBioBSP
            );
        }

        #endregion
        #region CheckFinger

        /// <summary>
        /// Determine whether there is a finger on the sensor of device which has been opened.
        /// </summary>
        /// <param name="bExistFinger">[out] [out] A pointer that indicates whether a finger is on the sensor. The value is TRUE, there is a finger.</param>
        /// <returns>
        /// If this function succeeds,  ERROR_NONE is returned. Otherwise, an error code is returned. 
        /// </returns>
        public unsafe uint CheckFinger(out bool bExistFinger)
        {
            uint result = 0;

            int tmpbExistFinger = 0;
            result = UCBioAPI_CheckFinger(
                m_hUCBioBSP,
                &tmpbExistFinger
            );
            bExistFinger = tmpbExistFinger == 1 ? true : false;

            return result;
        }

        #endregion
        #region About Handle
        #region GetFIRFromHandle
        /// <summary>
        /// Retrieves the FIR associated with a Handle.
        /// </summary>
        /// <param name="hFIR">The opaque handle value.</param>
        /// <param name="FIR">[out] A pointer to FIR.</param>
        /// <returns> Returns ERROR_NONE if successful, otherwise returns an error code. </returns>
        public uint GetFIRFromHandle(
            Type.HFIR hFIR,
            out Type.FIR FIR
        )
        {
            return GetFIRFromHandle(
                hFIR,
                out FIR,
                Type.FIR_FORMAT.STANDARD
                );
        }

        #endregion
        #region GetHeaderFromHandle
        /// <summary>
        /// Retrieves a header of FIR associated with the Handle.
        /// </summary>
        /// <param name="hFIR">The opaque handle value.</param>
        /// <param name="Header">[out] The header of FIR.</param>
        /// <returns> Returns ERROR_NONE if successful, otherwise returns an error code. </returns>
        public uint GetHeaderFromHandle(
            Type.HFIR hFIR,
            out Type.FIR_HEADER Header
        )
        {
            return GetHeaderFromHandle(
                hFIR,
                out Header,
                Type.FIR_FORMAT.STANDARD
                );
        }

        /// <summary>
        /// Retrieves a header of FIR associated with the Handle.
        /// </summary>
        /// <param name="hFIR">The opaque handle value.</param>
        /// <param name="Header">[out] The header of FIR.</param>
        /// <param name="format">The format of input fir.</param>
        /// <returns> Returns ERROR_NONE if successful, otherwise returns an error code. </returns>
        public unsafe uint GetHeaderFromHandle(
            Type.HFIR hFIR,
            out Type.FIR_HEADER Header,
            Type.FIR_FORMAT Format
        )
        {
            uint result = 0;

            Type.FIR_HEADER tmpHeader = new Type.FIR_HEADER();
            result = UCBioAPI_GetExtendedHeaderFromHandle(hFIR.hFIR, &tmpHeader, (uint)Format);
            Header = tmpHeader;

            return result;
        }

        #endregion
        #region GetTextFIRFromHandle
        /// <summary>
        /// Retrieves the TextEncode FIR associated with a Handle.
        /// </summary>
        /// <param name="hFIR">The opaque handle value.</param>
        /// <param name="TextFIR">[out] A pointer to UCBioAPIType.FIR_TEXTENCODE structure.</param>
        /// <param name="bIsWide">Specifies whether the character is Unicode.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint GetTextFIRFromHandle(
            Type.HFIR hFIR,					
            out Type.FIR_TEXTENCODE TextFIR,
            bool bIsWide				        
        )
        {
            return GetTextFIRFromHandle(
                hFIR,
                out TextFIR,
                bIsWide,
                Type.FIR_FORMAT.STANDARD
                );
        }

        public unsafe uint GetTextFIRFromHandle(
            Type.HFIR hFIR,
            out Type.FIR_TEXTENCODE TextFIR,
            bool bIsWide,
            Type.FIR_FORMAT Format
        )
        {
            uint result = 0;

            _UCBioAPI_FIR_TEXTENCODE tmpTextFIR = new _UCBioAPI_FIR_TEXTENCODE();

            TextFIR = new Type.FIR_TEXTENCODE();

            result = UCBioAPI_GetExtendedTextFIRFromHandle(hFIR.hFIR, &tmpTextFIR, bIsWide ? 1 : 0, (uint)Format);

            if (result == Error.NONE)
            {
                TextFIR.IsWideChar = tmpTextFIR.IsWideChar == 0 ? false : true;
                if (tmpTextFIR.IsWideChar != 0)
                    TextFIR.TextFIR = Marshal.PtrToStringUni((IntPtr)tmpTextFIR.TextFIR);
                else
                    TextFIR.TextFIR = Marshal.PtrToStringAnsi((IntPtr)tmpTextFIR.TextFIR);

                UCBioAPI_FreeTextFIR(&tmpTextFIR);
            }

            return result;
        }

        #endregion
        #endregion
        #region Capture
        /// <summary>
        /// Captures a live fingerprint image and creates a RAW FIR on it. <para>Then check whether the template is good or not.</para>
        /// </summary>
        /// <param name="CapturedFIR">[out] A variable that receives a handle of RAW FIR.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint Capture(
            out Type.HFIR CapturedFIR
        )
        {
            uint result = 0;
            CapturedFIR = null;

            uint tmpCapturedFIR = 0;
            result = UCBioAPI_Capture(
                m_hUCBioBSP,
                (ushort)Type.FIR_PURPOSE.VERIFY,
                &tmpCapturedFIR,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
            if (result == Error.NONE)
                CapturedFIR = new Type.HFIR(tmpCapturedFIR);

            return result;
        }

        #endregion
        #region Process

        /// <summary>
        /// Converts an input FIR that contains a RAW image into a Processed FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="ProcessedFIR">[out] A pointer to the Processed FIR.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Process(
            Type.HFIR CapturedFIR,
            out Type.HFIR ProcessedFIR
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            return Process(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                out ProcessedFIR
                );
        }

        /// <summary>
        /// Converts an input FIR that contains a RAW image into a Processed FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="ProcessedFIR">[out] A pointer to the Processed FIR.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Process(
            Type.FIR CapturedFIR,
            out Type.HFIR ProcessedFIR
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            return Process(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                out ProcessedFIR
                );
        }

        /// <summary>
        /// Converts an input FIR that contains a RAW image into a Processed FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="ProcessedFIR">[out] A pointer to the Processed FIR.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Process(
            Type.FIR_TEXTENCODE CapturedFIR,
            out Type.HFIR ProcessedFIR
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            return Process(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                out ProcessedFIR
                );
        }

        #endregion
        #region CreateTemplate
        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.HFIR CapturedFIR,		
            Type.HFIR StoredTemplate,	
            out Type.HFIR NewTemplate,	
            Type.FIR_PAYLOAD Payload	
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.HFIR CapturedFIR,
            Type.FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.HFIR CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR CapturedFIR,
            Type.HFIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }
        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR CapturedFIR,
            Type.FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.HFIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }

        /// <summary>
        /// Creates an updated fingerprint template.
        /// </summary>
        /// <remarks>
        /// The CreateTemplate function incorporates a CapturedFIR into a StoredTemplate and creates an UpdatedTemplate. 
        /// If S_StoredTemplate is zero(0), the function operates just like Process. 
        /// The client determines whether or not it should update the fingerprint sample using the returned Payload data.
        /// </remarks>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OptionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">Payload data that embedded in the NewTemplate.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint CreateTemplate(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return CreateTemplate(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out NewTemplate,
                Payload
                );
        }
        #endregion
        #region VerifyMatch

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.HFIR CapturedFIR,
            Type.HFIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload	
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
                );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.HFIR CapturedFIR,
            Type.FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
                );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.HFIR CapturedFIR,					
            Type.FIR_TEXTENCODE StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatch
            (
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR CapturedFIR,					
            Type.HFIR StoredTemplate, 		
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR CapturedFIR,					
            Type.FIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR CapturedFIR,					
            Type.FIR_TEXTENCODE StoredTemplate,		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.HFIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBioAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatch(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatch(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload
            );
        }
        #endregion
        #region VerifyMatchEx
        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.HFIR CapturedFIR,
            Type.HFIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.HFIR CapturedFIR,
            Type.FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.HFIR CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR CapturedFIR,
            Type.HFIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR CapturedFIR,					
            Type.FIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR CapturedFIR,					
            Type.FIR_TEXTENCODE StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate.
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out].
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.HFIR StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR StoredTemplate, 		
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }

        /// <summary>
        /// Verifies whether or not the processed sample matches with the specified template, in extended ways.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains ProcessedFIR. 
        /// <para>The OptionalData must exist in the ProcessedFIR.</para>
        /// </param>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result">
        /// [out] A pointer to match result [out]. 
        /// <para>Result is true if the processed sample matches with the specified template,</para>
        /// <para>Result is false if the processed sample does not match with the specified template.</para>
        /// </param>
        /// <param name="Payload">
        /// [In, Out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateFIR.</para>
        /// </param>
        /// <param name="MatchOption0">A pointer to UCBIOAPI_MATCH_OPTION structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint VerifyMatchEx(
            Type.FIR_TEXTENCODE CapturedFIR,
            Type.FIR_TEXTENCODE StoredTemplate, 		
            out bool Result, 		
            Type.FIR_PAYLOAD Payload,
            Type.MATCH_OPTION_0 MatchOption0
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return VerifyMatchEx(
                tmpCapturedFIR,
                tmpStoredTemplate,
                out Result,
                Payload,
                MatchOption0
            );
        }
        #endregion
        #region Enroll
        /// <summary>
        /// Captures a live fingerprint image and creates a template if the captured template is newly added.
        /// <para>If the template is not identified by the system, the template is stored to 'NewTemplate'.</para>
        /// <para>If the template is already added, the matched user information is contained in FP_INFO structure.</para>
        /// </summary>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPI_FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to newly created template.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Enroll(
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload
        )
        {
            return Enroll_Core(
                null,
                out NewTemplate,
                Payload,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
        }

        /// <summary>
        /// Captures a live fingerprint image and creates a template if the captured template is newly added.
        /// <para>If the template is not identified by the system, the template is stored to 'NewTemplate'.</para>
        /// <para>If the template is already added, the matched user information is contained in FP_INFO structure.</para>
        /// </summary>
        /// <param name="StoredTemplate">
        /// [In, Out] An UCBioAPIType.INPUT_FIR that contain StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// <para>If StoredTemplate already exists, it check duplication. And if does not exists, it becomes NewTemplateFIR.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">[in, out] [in, out] Payload data that embedded in the NewTemplate.</param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Enroll(
            ref Type.HFIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return Enroll_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out NewTemplate,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Captures a live fingerprint image and creates a template if the captured template is newly added.
        /// <para>If the template is not identified by the system, the template is stored to 'NewTemplate'.</para>
        /// <para>If the template is already added, the matched user information is contained in FP_INFO structure.</para>
        /// </summary>
        /// <param name="StoredTemplate">
        /// [In, Out] A pointer to an UCBIOAPI_INPUT_FIR structure containing StoredTemplate to check for duplication [out].
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// <para>If StoredTemplate already exists, it check duplication. And if does not exists, it becomes NewTemplateFIR.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">[in, out] [in, out] Payload data that embedded in the NewTemplate.</param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Enroll(
            ref Type.FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return Enroll_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out NewTemplate,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Captures a live fingerprint image and creates a template if the captured template is newly added.
        /// <para>If the template is not identified by the system, the template is stored to 'NewTemplate'.</para>
        /// <para>If the template is already added, the matched user information is contained in FP_INFO structure.</para>
        /// </summary>
        /// <param name="StoredTemplate">
        /// [In, Out] A pointer to an UCBIOAPI_INPUT_FIR structure containing StoredTemplate to check for duplication [out].
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// <para>If StoredTemplate already exists, it check duplication. And if does not exists, it becomes NewTemplateFIR.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">[in, out] [in, out] Payload data that embedded in the NewTemplate.</param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Enroll(
            ref Type.FIR_TEXTENCODE StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return Enroll_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out NewTemplate,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Captures a live fingerprint image and creates a template if the captured template is newly added.
        /// <para>If the template is not identified by the system, the template is stored to 'NewTemplate'.</para>
        /// <para>If the template is already added, the matched user information is contained in FP_INFO structure.</para>
        /// </summary>
        /// <param name="StoredTemplate">
        /// [In, Out] A pointer to an UCBIOAPI_INPUT_FIR structure containing StoredTemplate to check for duplication [out].
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// <para>If StoredTemplate already exists, it check duplication. And if does not exists, it becomes NewTemplateFIR.</para>
        /// </param>
        /// <param name="NewTemplate">[out] If successful, A variable that receives a handle of NewTemplate.</param>
        /// <param name="Payload">[in, out] [in, out] Payload data that embedded in the NewTemplate.</param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Enroll(
            Type.INPUT_FIR StoredTemplate,
            out Type.HFIR NewTemplate,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            return Enroll_Core(
                StoredTemplate,
                out NewTemplate,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        #endregion
        #region Verify
        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.HFIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.FIR_TEXTENCODE StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload
        )
        {
            return Verify_Core(
                StoredTemplate,
                out Result,
                Payload,
                Type.TIMEOUT.DEFAULT,
                null,
                null
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.HFIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpStoredTemplate.InputFIR.FIRinBSP = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpStoredTemplate.InputFIR.FIR = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.FIR_TEXTENCODE StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            Type.INPUT_FIR tmpStoredTemplate = new Type.INPUT_FIR();
            tmpStoredTemplate.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpStoredTemplate.InputFIR.TextFIR = StoredTemplate;

            return Verify_Core(
                (StoredTemplate != null) ? tmpStoredTemplate : null,
                out Result,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        /// <summary>
        /// Verifies whether or not the fingerprint template matches with the specified template.
        /// </summary>
        /// <param name="StoredTemplate">
        /// An UCBioAPIType.INPUT_FIR that Contains StoredTemplate. 
        /// <para>The OptionalData must exist in the StoredTemplate.</para>
        /// </param>
        /// <param name="Result ">
        /// [out] A pointer to match result. Value is TRUE when matched (known fingerprint). 
        /// <para>Value is FALSE if does not matched  (unknown fingerprint).</para>
        /// </param>
        /// <param name="Payload">
        /// [out] A pointer to UCBIOAPIType.FIR_PAYLOAD that contain payload data [out]. 
        /// <para>It contains payload data related to StoredTemplateF.</para>
        /// </param>
        /// <param name="Timeout">Sets the timeout (in milliseconds).</param>
        /// <param name="AuditData">If it is required, A variable that receives a handle of AuditData.</param>
        /// <param name="WindowOption">
        /// [in, optional] A pointer to the UCBIOAPI_WINDOW_OPTION structure.
        /// <para>This parameter is used only if the UCBIOAPIType.WINDOW_STYLE_NO_WINDOW flag is not set in WindowStyle.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Verify(
            Type.INPUT_FIR StoredTemplate,
            out bool Result,
            Type.FIR_PAYLOAD Payload,
            int Timeout,
            Type.HFIR AuditData,
            Type.WINDOW_OPTION WindowOption
        )
        {
            return Verify_Core(
                StoredTemplate,
                out Result,
                Payload,
                Timeout,
                AuditData,
                WindowOption
            );
        }

        #endregion
        #region ClearWindowOption

        // Window Option를 위한 Clear 함수
        private unsafe void ClearWindowOption(ref _UCBioAPI_WINDOW_OPTION info)
        {
            if (info.CaptionMsg != (sbyte*)0)
                Marshal.FreeCoTaskMem(new IntPtr(info.CaptionMsg));

            if (info.CancelMsg != (sbyte*)0)
                Marshal.FreeCoTaskMem(new IntPtr(info.CancelMsg));

            if (info.Option2 != (_UCBioAPI_WINDOW_OPTION_2*)0)
                Marshal.FreeHGlobal(new IntPtr(info.Option2));
        }

        #endregion
        #endregion
        #region Error

        // 에러코드 리스팅 클래스
        public class Error
        {
            protected const int BASE_GENERAL = 0;
            protected const int BASE_INIT = 256;
            protected const int BASE_DEVICE = 512;
            protected const int BASE_UI = 768;
            protected const int BASE_FASTSEARCH = 1024;
            protected const int BASE_OPTIONAL = 1280;
            protected const int BASE_SMARTCARD = 1536;

            public const int NONE = BASE_GENERAL + 0;
            public const int INVALID_HANDLE = BASE_GENERAL + 1;
            public const int INVALID_POINTER = BASE_GENERAL + 2;
            public const int INVALID_TYPE = BASE_GENERAL + 3;
            public const int FUNCTION_FAIL = BASE_GENERAL + 4;
            public const int STRUCTTYPE_NOT_MATCHED = BASE_GENERAL + 5;
            public const int ALREADY_PROCESSED = BASE_GENERAL + 6;
            public const int EXTRACTION_OPEN_FAIL = BASE_GENERAL + 7;
            public const int VERIFICATION_OPEN_FAIL = BASE_GENERAL + 8;
            public const int DATA_PROCESS_FAIL = BASE_GENERAL + 9;
            public const int MUST_BE_PROCESSED_DATA = BASE_GENERAL + 10;
            public const int INTERNAL_CHECKSUM_FAIL = BASE_GENERAL + 11;
            public const int ENCRYPTED_DATA_ERROR = BASE_GENERAL + 12;
            public const int UNKNOWN_FORMAT = BASE_GENERAL + 13;
            public const int UNKNOWN_VERSION = BASE_GENERAL + 14;
            public const int VALIDITY_FAIL = BASE_GENERAL + 15;
            public const int INVALID_MINSIZE = BASE_GENERAL + 16;
            public const int INVALID_TEMPLATE = BASE_GENERAL + 17;
            public const int EXPIRED_VERSION = BASE_GENERAL + 18;
            public const int INVALID_SAMPLESPERFINGER = BASE_GENERAL + 19;
            public const int UNKNOWN_INPUTFORMAT = BASE_GENERAL + 20;
            public const int INVALID_PARAMETER = BASE_GENERAL + 21;
            public const int FUCTION_NOT_SUPPORTED = BASE_GENERAL + 22;
            public const int INIT_MAXFINGERFORENROLL = BASE_INIT + 1;
            public const int INIT_NECESSARYENROLLNUM = BASE_INIT + 2;
            public const int INIT_SAMPLESPERFINGER = BASE_INIT + 3;
            public const int INIT_SECULEVELFORENROLL = BASE_INIT + 4;
            public const int INIT_SECULEVELFORVERIFY = BASE_INIT + 5;
            public const int INIT_SECULEVELFORIDENTIFY = BASE_INIT + 6;
            public const int INIT_RESERVED1 = BASE_INIT + 7;
            public const int INIT_RESERVED2 = BASE_INIT + 8;
            public const int INIT_TEMPLATE_FORMAT = BASE_INIT + 9;
            public const int INIT_LIVEDETECTLEVE = BASE_INIT + 10;
            public const int DEVICE_OPEN_FAIL = BASE_DEVICE + 1;
            public const int INVALID_DEVICE_ID = BASE_DEVICE + 2;
            public const int WRONG_DEVICE_ID = BASE_DEVICE + 3;
            public const int DEVICE_ALREADY_OPENED = BASE_DEVICE + 4;
            public const int DEVICE_NOT_OPENED = BASE_DEVICE + 5;
            public const int DEVICE_BRIGHTNESS = BASE_DEVICE + 6;
            public const int DEVICE_CONTRAST = BASE_DEVICE + 7;
            public const int DEVICE_GAIN = BASE_DEVICE + 8;
            public const int USER_CANCEL = BASE_UI + 1;
            public const int USER_BACK = BASE_UI + 2;
            public const int CAPTURE_TIMEOUT = BASE_UI + 3;
            public const int CAPTURE_FAKE_SUSPICIOUS = BASE_UI + 4;
            public const int ENROLL_EVENT_PLACE = BASE_UI + 5;
            public const int ENROLL_EVENT_HOLD = BASE_UI + 6;
            public const int ENROLL_EVENT_REMOVE = BASE_UI + 7;
            public const int ENROLL_EVENT_PLACE_AGAIN = BASE_UI + 8;
            public const int ENROLL_EVENT_PROCESS = BASE_UI + 9;
            public const int ENROLL_EVENT_MATCH_FAILED = BASE_UI + 10;
            public const int FASTSEARCH_INIT_FAIL = BASE_FASTSEARCH + 1;
            public const int FASTSEARCH_SAVE_DB = BASE_FASTSEARCH + 2;
            public const int FASTSEARCH_LOAD_DB = BASE_FASTSEARCH + 3;
            public const int FASTSEARCH_UNKNOWN_VER = BASE_FASTSEARCH + 4;
            public const int FASTSEARCH_IDENTIFY_FAIL = BASE_FASTSEARCH + 5;
            public const int FASTSEARCH_DUPLICATED_ID = BASE_FASTSEARCH + 6;
            public const int FASTSEARCH_IDENTIFY_STOP = BASE_FASTSEARCH + 7;
            public const int FASTSEARCH_NOUSER_EXIST = BASE_FASTSEARCH + 8;
            public const int OPTIONAL_UUID_FAIL = BASE_OPTIONAL + 1;
            public const int OPTIONAL_PIN1_FAIL = BASE_OPTIONAL + 2;
            public const int OPTIONAL_PIN2_FAIL = BASE_OPTIONAL + 3;
            public const int OPTIONAL_SITEID_FAIL = BASE_OPTIONAL + 4;
            public const int OPTIONAL_EXPIRE_DATE_FAIL = BASE_OPTIONAL + 5;
            public const int SMARTCARD_FUNCTION_FAILED = BASE_SMARTCARD + 1;
            public const int SMARTCARD_NOT_SUPPORTED_DEVICE = BASE_SMARTCARD + 2;
            public const int SMARTCARD_NOT_SUPPORTED_FIRMWARE = BASE_SMARTCARD + 3;
            public static string GetErrorDescription(uint ret)
            {
                string Description;
                switch (ret)
                {
                    case NONE:
                        Description = "ERROR_NONE";
                        break;
                    case INVALID_HANDLE:
                        Description = "ERROR_INVALID_HANDLE";
                        break;
                    case INVALID_POINTER:
                        Description = "ERROR_INVALID_POINTER";
                        break;
                    case INVALID_TYPE:
                        Description = "ERROR_INVALID_TYPE";
                        break;
                    case FUNCTION_FAIL:
                        Description = "ERROR_FUNCTION_FAIL";
                        break;
                    case STRUCTTYPE_NOT_MATCHED:
                        Description = "ERROR_STRUCTTYPE_NOT_MATCHED";
                        break;
                    case ALREADY_PROCESSED:
                        Description = "ERROR_ALREADY_PROCESSED";
                        break;
                    case EXTRACTION_OPEN_FAIL:
                        Description = "ERROR_EXTRACTION_OPEN_FAIL";
                        break;
                    case VERIFICATION_OPEN_FAIL:
                        Description = "ERROR_VERIFICATION_OPEN_FAIL";
                        break;
                    case DATA_PROCESS_FAIL:
                        Description = "ERROR_DATA_PROCESS_FAIL";
                        break;
                    case MUST_BE_PROCESSED_DATA:
                        Description = "ERROR_MUST_BE_PROCESSED_DATA";
                        break;
                    case INTERNAL_CHECKSUM_FAIL:
                        Description = "ERROR_INTERNAL_CHECKSUM_FAIL";
                        break;
                    case ENCRYPTED_DATA_ERROR:
                        Description = "ERROR_ENCRYPTED_DATA_ERROR";
                        break;
                    case UNKNOWN_FORMAT:
                        Description = "ERROR_UNKNOWN_FORMAT";
                        break;
                    case UNKNOWN_VERSION:
                        Description = "ERROR_UNKNOWN_VERSION";
                        break;
                    case VALIDITY_FAIL:
                        Description = "ERROR_VALIDITY_FAIL";
                        break;
                    case INVALID_MINSIZE:
                        Description = "ERROR_INVALID_MINSIZE";
                        break;
                    case INVALID_TEMPLATE:
                        Description = "ERROR_INVALID_TEMPLATE";
                        break;
                    case EXPIRED_VERSION:
                        Description = "ERROR_EXPIRED_VERSION";
                        break;
                    case INVALID_SAMPLESPERFINGER:
                        Description = "ERROR_INVALID_SAMPLESPERFINGER";
                        break;
                    case UNKNOWN_INPUTFORMAT:
                        Description = "ERROR_UNKNOWN_INPUTFORMAT";
                        break;
                    case INVALID_PARAMETER:
                        Description = "ERROR_INVALID_PARAMETER";
                        break;
                    case FUCTION_NOT_SUPPORTED:
                        Description = "ERROR_FUCTION_NOT_SUPPORTED";
                        break;
                    case INIT_MAXFINGERFORENROLL:
                        Description = "ERROR_INIT_MAXFINGERFORENROLL";
                        break;
                    case INIT_NECESSARYENROLLNUM:
                        Description = "ERROR_INIT_NECESSARYENROLLNUM";
                        break;
                    case INIT_SAMPLESPERFINGER:
                        Description = "ERROR_INIT_SAMPLESPERFINGER";
                        break;
                    case INIT_SECULEVELFORENROLL:
                        Description = "ERROR_INIT_SECULEVELFORENROLL";
                        break;
                    case INIT_SECULEVELFORVERIFY:
                        Description = "ERROR_INIT_SECULEVELFORVERIFY";
                        break;
                    case INIT_SECULEVELFORIDENTIFY:
                        Description = "ERROR_INIT_SECULEVELFORIDENTIFY";
                        break;
                    case INIT_RESERVED1:
                        Description = "ERROR_INIT_RESERVED1";
                        break;
                    case INIT_RESERVED2:
                        Description = "ERROR_INIT_RESERVED2";
                        break;
                    case INIT_TEMPLATE_FORMAT:
                        Description = "ERROR_INIT_TEMPLATE_FORMAT";
                        break;
                    case INIT_LIVEDETECTLEVE:
                        Description = "ERROR_INIT_LIVEDETECTLEVE";
                        break;
                    case DEVICE_OPEN_FAIL:
                        Description = "ERROR_DEVICE_OPEN_FAIL";
                        break;
                    case INVALID_DEVICE_ID:
                        Description = "ERROR_INVALID_DEVICE_ID";
                        break;
                    case WRONG_DEVICE_ID:
                        Description = "ERROR_WRONG_DEVICE_ID";
                        break;
                    case DEVICE_ALREADY_OPENED:
                        Description = "ERROR_DEVICE_ALREADY_OPENED";
                        break;
                    case DEVICE_NOT_OPENED:
                        Description = "ERROR_DEVICE_NOT_OPENED";
                        break;
                    case DEVICE_BRIGHTNESS:
                        Description = "ERROR_DEVICE_BRIGHTNESS";
                        break;
                    case DEVICE_CONTRAST:
                        Description = "ERROR_DEVICE_CONTRAST";
                        break;
                    case DEVICE_GAIN:
                        Description = "ERROR_DEVICE_GAIN";
                        break;
                    case USER_CANCEL:
                        Description = "ERROR_USER_CANCEL";
                        break;
                    case USER_BACK:
                        Description = "ERROR_USER_BACK";
                        break;
                    case CAPTURE_TIMEOUT:
                        Description = "ERROR_CAPTURE_TIMEOUT";
                        break;
                    case CAPTURE_FAKE_SUSPICIOUS:
                        Description = "ERROR_CAPTURE_FAKE_SUSPICIOUS";
                        break;
                    case ENROLL_EVENT_PLACE:
                        Description = "ERROR_ENROLL_EVENT_PLACE";
                        break;
                    case ENROLL_EVENT_HOLD:
                        Description = "ERROR_ENROLL_EVENT_HOLD";
                        break;
                    case ENROLL_EVENT_REMOVE:
                        Description = "ERROR_ENROLL_EVENT_REMOVE";
                        break;
                    case ENROLL_EVENT_PLACE_AGAIN:
                        Description = "ERROR_ENROLL_EVENT_PLACE_AGAIN";
                        break;
                    case ENROLL_EVENT_PROCESS:
                        Description = "ERROR_ENROLL_EVENT_PROCESS";
                        break;
                    case ENROLL_EVENT_MATCH_FAILED:
                        Description = "ERROR_ENROLL_EVENT_MATCH_FAILED";
                        break;
                    case FASTSEARCH_INIT_FAIL:
                        Description = "ERROR_FASTSEARCH_INIT_FAIL";
                        break;
                    case FASTSEARCH_SAVE_DB:
                        Description = "ERROR_FASTSEARCH_SAVE_DB";
                        break;
                    case FASTSEARCH_LOAD_DB:
                        Description = "ERROR_FASTSEARCH_LOAD_DB";
                        break;
                    case FASTSEARCH_UNKNOWN_VER:
                        Description = "ERROR_FASTSEARCH_UNKNOWN_VER";
                        break;
                    case FASTSEARCH_IDENTIFY_FAIL:
                        Description = "ERROR_FASTSEARCH_IDENTIFY_FAIL";
                        break;
                    case FASTSEARCH_DUPLICATED_ID:
                        Description = "ERROR_FASTSEARCH_DUPLICATED_ID";
                        break;
                    case FASTSEARCH_IDENTIFY_STOP:
                        Description = "ERROR_FASTSEARCH_IDENTIFY_STOP";
                        break;
                    case FASTSEARCH_NOUSER_EXIST:
                        Description = "ERROR_FASTSEARCH_NOUSER_EXIST";
                        break;
                    case OPTIONAL_UUID_FAIL:
                        Description = "ERROR_OPTIONAL_UUID_FAIL";
                        break;
                    case OPTIONAL_PIN1_FAIL:
                        Description = "ERROR_OPTIONAL_PIN1_FAIL";
                        break;
                    case OPTIONAL_PIN2_FAIL:
                        Description = "ERROR_OPTIONAL_PIN2_FAIL";
                        break;
                    case OPTIONAL_SITEID_FAIL:
                        Description = "ERROR_OPTIONAL_SITEID_FAIL";
                        break;
                    case OPTIONAL_EXPIRE_DATE_FAIL:
                        Description = "ERROR_OPTIONAL_EXPIRE_DATE_FAIL";
                        break;
                    case SMARTCARD_FUNCTION_FAILED:
                        Description = "SMARTCARD_FUNCTION_FAILED";
                        break;
                    case SMARTCARD_NOT_SUPPORTED_DEVICE:
                        Description = "SMARTCARD_NOT_SUPPORTED_DEVICE";
                        break;
                    case SMARTCARD_NOT_SUPPORTED_FIRMWARE:
                        Description = "SMARTCARD_NOT_SUPPORTED_FIRMWARE";
                        break;
                    default:
                        Description = "ERROR_UNKNOWN";
                        break;
                }
                return Description;
            }
        }

        #endregion
        #region Structures
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_CALLBACK_INFO
        {
            internal uint CallBackType;
            internal unsafe void* CallBackFunction;
            internal unsafe void* UserCallBackParam;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_DEVICE_INFO_EX
        {
            internal short NameID;
            internal ushort Instance;
            internal sbyte Name01;					
            internal sbyte Name02;
            internal sbyte Name03;
            internal sbyte Name04;
            internal sbyte Name05;					
            internal sbyte Name06;
            internal sbyte Name07;
            internal sbyte Name08;
            internal sbyte Name09;
            internal sbyte Name10;
            internal sbyte Name11;
            internal sbyte Name12;					
            internal sbyte Name13;
            internal sbyte Name14;
            internal sbyte Name15;
            internal sbyte Name16;
            internal sbyte Name17;					
            internal sbyte Name18;
            internal sbyte Name19;
            internal sbyte Name20;
            internal sbyte Name21;
            internal sbyte Name22;					
            internal sbyte Name23;
            internal sbyte Name24;
            internal sbyte Name25;
            internal sbyte Name26;
            internal sbyte Name27;					
            internal sbyte Name28;
            internal sbyte Name29;
            internal sbyte Name30;
            internal sbyte Name31;
            internal sbyte Name32;					
            internal sbyte Name33;
            internal sbyte Name34;
            internal sbyte Name35;
            internal sbyte Name36;
            internal sbyte Name37;					
            internal sbyte Name38;
            internal sbyte Name39;
            internal sbyte Name40;
            internal sbyte Name41;
            internal sbyte Name42;					
            internal sbyte Name43;
            internal sbyte Name44;
            internal sbyte Name45;
            internal sbyte Name46;
            internal sbyte Name47;					
            internal sbyte Name48;
            internal sbyte Name49;
            internal sbyte Name50;
            internal sbyte Name51;
            internal sbyte Name52;					
            internal sbyte Name53;
            internal sbyte Name54;
            internal sbyte Name55;
            internal sbyte Name56;
            internal sbyte Name57;					
            internal sbyte Name58;
            internal sbyte Name59;
            internal sbyte Name60;
            internal sbyte Name61;
            internal sbyte Name62;					
            internal sbyte Name63;
            internal sbyte Name64;
            internal sbyte Description001;
            internal sbyte Description002;
            internal sbyte Description003;
            internal sbyte Description004;
            internal sbyte Description005;
            internal sbyte Description006;
            internal sbyte Description007;
            internal sbyte Description008;
            internal sbyte Description009;
            internal sbyte Description010;
            internal sbyte Description011;
            internal sbyte Description012;
            internal sbyte Description013;
            internal sbyte Description014;
            internal sbyte Description015;
            internal sbyte Description016;
            internal sbyte Description017;
            internal sbyte Description018;
            internal sbyte Description019;
            internal sbyte Description020;
            internal sbyte Description021;
            internal sbyte Description022;
            internal sbyte Description023;
            internal sbyte Description024;
            internal sbyte Description025;
            internal sbyte Description026;
            internal sbyte Description027;
            internal sbyte Description028;
            internal sbyte Description029;
            internal sbyte Description030;
            internal sbyte Description031;
            internal sbyte Description032;
            internal sbyte Description033;
            internal sbyte Description034;
            internal sbyte Description035;
            internal sbyte Description036;
            internal sbyte Description037;
            internal sbyte Description038;
            internal sbyte Description039;
            internal sbyte Description040;
            internal sbyte Description041;
            internal sbyte Description042;
            internal sbyte Description043;
            internal sbyte Description044;
            internal sbyte Description045;
            internal sbyte Description046;
            internal sbyte Description047;
            internal sbyte Description048;
            internal sbyte Description049;
            internal sbyte Description050;
            internal sbyte Description051;
            internal sbyte Description052;
            internal sbyte Description053;
            internal sbyte Description054;
            internal sbyte Description055;
            internal sbyte Description056;
            internal sbyte Description057;
            internal sbyte Description058;
            internal sbyte Description059;
            internal sbyte Description060;
            internal sbyte Description061;
            internal sbyte Description062;
            internal sbyte Description063;
            internal sbyte Description064;
            internal sbyte Description065;
            internal sbyte Description066;
            internal sbyte Description067;
            internal sbyte Description068;
            internal sbyte Description069;
            internal sbyte Description070;
            internal sbyte Description071;
            internal sbyte Description072;
            internal sbyte Description073;
            internal sbyte Description074;
            internal sbyte Description075;
            internal sbyte Description076;
            internal sbyte Description077;
            internal sbyte Description078;
            internal sbyte Description079;
            internal sbyte Description080;
            internal sbyte Description081;
            internal sbyte Description082;
            internal sbyte Description083;
            internal sbyte Description084;
            internal sbyte Description085;
            internal sbyte Description086;
            internal sbyte Description087;
            internal sbyte Description088;
            internal sbyte Description089;
            internal sbyte Description090;
            internal sbyte Description091;
            internal sbyte Description092;
            internal sbyte Description093;
            internal sbyte Description094;
            internal sbyte Description095;
            internal sbyte Description096;
            internal sbyte Description097;
            internal sbyte Description098;
            internal sbyte Description099;
            internal sbyte Description100;
            internal sbyte Description101;
            internal sbyte Description102;
            internal sbyte Description103;
            internal sbyte Description104;
            internal sbyte Description105;
            internal sbyte Description106;
            internal sbyte Description107;
            internal sbyte Description108;
            internal sbyte Description109;
            internal sbyte Description110;
            internal sbyte Description111;
            internal sbyte Description112;
            internal sbyte Description113;
            internal sbyte Description114;
            internal sbyte Description115;
            internal sbyte Description116;
            internal sbyte Description117;
            internal sbyte Description118;
            internal sbyte Description119;
            internal sbyte Description120;
            internal sbyte Description121;
            internal sbyte Description122;
            internal sbyte Description123;
            internal sbyte Description124;
            internal sbyte Description125;
            internal sbyte Description126;
            internal sbyte Description127;
            internal sbyte Description128;
            internal sbyte Description129;
            internal sbyte Description130;
            internal sbyte Description131;
            internal sbyte Description132;
            internal sbyte Description133;
            internal sbyte Description134;
            internal sbyte Description135;
            internal sbyte Description136;
            internal sbyte Description137;
            internal sbyte Description138;
            internal sbyte Description139;
            internal sbyte Description140;
            internal sbyte Description141;
            internal sbyte Description142;
            internal sbyte Description143;
            internal sbyte Description144;
            internal sbyte Description145;
            internal sbyte Description146;
            internal sbyte Description147;
            internal sbyte Description148;
            internal sbyte Description149;
            internal sbyte Description150;
            internal sbyte Description151;
            internal sbyte Description152;
            internal sbyte Description153;
            internal sbyte Description154;
            internal sbyte Description155;
            internal sbyte Description156;
            internal sbyte Description157;
            internal sbyte Description158;
            internal sbyte Description159;
            internal sbyte Description160;
            internal sbyte Description161;
            internal sbyte Description162;
            internal sbyte Description163;
            internal sbyte Description164;
            internal sbyte Description165;
            internal sbyte Description166;
            internal sbyte Description167;
            internal sbyte Description168;
            internal sbyte Description169;
            internal sbyte Description170;
            internal sbyte Description171;
            internal sbyte Description172;
            internal sbyte Description173;
            internal sbyte Description174;
            internal sbyte Description175;
            internal sbyte Description176;
            internal sbyte Description177;
            internal sbyte Description178;
            internal sbyte Description179;
            internal sbyte Description180;
            internal sbyte Description181;
            internal sbyte Description182;
            internal sbyte Description183;
            internal sbyte Description184;
            internal sbyte Description185;
            internal sbyte Description186;
            internal sbyte Description187;
            internal sbyte Description188;
            internal sbyte Description189;
            internal sbyte Description190;
            internal sbyte Description191;
            internal sbyte Description192;
            internal sbyte Description193;
            internal sbyte Description194;
            internal sbyte Description195;
            internal sbyte Description196;
            internal sbyte Description197;
            internal sbyte Description198;
            internal sbyte Description199;
            internal sbyte Description200;
            internal sbyte Description201;
            internal sbyte Description202;
            internal sbyte Description203;
            internal sbyte Description204;
            internal sbyte Description205;
            internal sbyte Description206;
            internal sbyte Description207;
            internal sbyte Description208;
            internal sbyte Description209;
            internal sbyte Description210;
            internal sbyte Description211;
            internal sbyte Description212;
            internal sbyte Description213;
            internal sbyte Description214;
            internal sbyte Description215;
            internal sbyte Description216;
            internal sbyte Description217;
            internal sbyte Description218;
            internal sbyte Description219;
            internal sbyte Description220;
            internal sbyte Description221;
            internal sbyte Description222;
            internal sbyte Description223;
            internal sbyte Description224;
            internal sbyte Description225;
            internal sbyte Description226;
            internal sbyte Description227;
            internal sbyte Description228;
            internal sbyte Description229;
            internal sbyte Description230;
            internal sbyte Description231;
            internal sbyte Description232;
            internal sbyte Description233;
            internal sbyte Description234;
            internal sbyte Description235;
            internal sbyte Description236;
            internal sbyte Description237;
            internal sbyte Description238;
            internal sbyte Description239;
            internal sbyte Description240;
            internal sbyte Description241;
            internal sbyte Description242;
            internal sbyte Description243;
            internal sbyte Description244;
            internal sbyte Description245;
            internal sbyte Description246;
            internal sbyte Description247;
            internal sbyte Description248;
            internal sbyte Description249;
            internal sbyte Description250;
            internal sbyte Description251;
            internal sbyte Description252;
            internal sbyte Description253;
            internal sbyte Description254;
            internal sbyte Description255;
            internal sbyte Description256;
            internal sbyte Dll01;
            internal sbyte Dll02;
            internal sbyte Dll03;
            internal sbyte Dll04;
            internal sbyte Dll05;
            internal sbyte Dll06;
            internal sbyte Dll07;
            internal sbyte Dll08;
            internal sbyte Dll09;
            internal sbyte Dll10;
            internal sbyte Dll11;
            internal sbyte Dll12;
            internal sbyte Dll13;
            internal sbyte Dll14;
            internal sbyte Dll15;
            internal sbyte Dll16;
            internal sbyte Dll17;
            internal sbyte Dll18;
            internal sbyte Dll19;
            internal sbyte Dll20;
            internal sbyte Dll21;
            internal sbyte Dll22;
            internal sbyte Dll23;
            internal sbyte Dll24;
            internal sbyte Dll25;
            internal sbyte Dll26;
            internal sbyte Dll27;
            internal sbyte Dll28;
            internal sbyte Dll29;
            internal sbyte Dll30;
            internal sbyte Dll31;
            internal sbyte Dll32;
            internal sbyte Dll33;
            internal sbyte Dll34;
            internal sbyte Dll35;
            internal sbyte Dll36;
            internal sbyte Dll37;
            internal sbyte Dll38;
            internal sbyte Dll39;
            internal sbyte Dll40;
            internal sbyte Dll41;
            internal sbyte Dll42;
            internal sbyte Dll43;
            internal sbyte Dll44;
            internal sbyte Dll45;
            internal sbyte Dll46;
            internal sbyte Dll47;
            internal sbyte Dll48;
            internal sbyte Dll49;
            internal sbyte Dll50;
            internal sbyte Dll51;
            internal sbyte Dll52;
            internal sbyte Dll53;
            internal sbyte Dll54;
            internal sbyte Dll55;
            internal sbyte Dll56;
            internal sbyte Dll57;
            internal sbyte Dll58;
            internal sbyte Dll59;
            internal sbyte Dll60;
            internal sbyte Dll61;
            internal sbyte Dll62;
            internal sbyte Dll63;
            internal sbyte Dll64;
            internal sbyte Sys01;
            internal sbyte Sys02;
            internal sbyte Sys03;
            internal sbyte Sys04;
            internal sbyte Sys05;
            internal sbyte Sys06;
            internal sbyte Sys07;
            internal sbyte Sys08;
            internal sbyte Sys09;
            internal sbyte Sys10;
            internal sbyte Sys11;
            internal sbyte Sys12;
            internal sbyte Sys13;
            internal sbyte Sys14;
            internal sbyte Sys15;
            internal sbyte Sys16;
            internal sbyte Sys17;
            internal sbyte Sys18;
            internal sbyte Sys19;
            internal sbyte Sys20;
            internal sbyte Sys21;
            internal sbyte Sys22;
            internal sbyte Sys23;
            internal sbyte Sys24;
            internal sbyte Sys25;
            internal sbyte Sys26;
            internal sbyte Sys27;
            internal sbyte Sys28;
            internal sbyte Sys29;
            internal sbyte Sys30;
            internal sbyte Sys31;
            internal sbyte Sys32;
            internal sbyte Sys33;
            internal sbyte Sys34;
            internal sbyte Sys35;
            internal sbyte Sys36;
            internal sbyte Sys37;
            internal sbyte Sys38;
            internal sbyte Sys39;
            internal sbyte Sys40;
            internal sbyte Sys41;
            internal sbyte Sys42;
            internal sbyte Sys43;
            internal sbyte Sys44;
            internal sbyte Sys45;
            internal sbyte Sys46;
            internal sbyte Sys47;
            internal sbyte Sys48;
            internal sbyte Sys49;
            internal sbyte Sys50;
            internal sbyte Sys51;
            internal sbyte Sys52;
            internal sbyte Sys53;
            internal sbyte Sys54;
            internal sbyte Sys55;
            internal sbyte Sys56;
            internal sbyte Sys57;
            internal sbyte Sys58;
            internal sbyte Sys59;
            internal sbyte Sys60;
            internal sbyte Sys61;
            internal sbyte Sys62;
            internal sbyte Sys63;
            internal sbyte Sys64;
            internal uint Brightness;
            internal uint Contrast;
            internal uint Gain;
            internal uint Reserved01;
            internal uint Reserved02;
            internal uint Reserved03;
            internal uint Reserved04;
            internal uint Reserved05;
            internal uint Reserved06;
            internal uint Reserved07;
            internal uint Reserved08;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_FIR
        {
            internal uint Format;
            internal Type.FIR_HEADER Header;
            internal unsafe byte* Data;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_FIR_PAYLOAD
        {
            internal uint Length;
            internal unsafe byte* Data;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_FIR_TEXTENCODE
        {
            internal int IsWideChar;
            internal unsafe sbyte* TextFIR;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_INPUT_FIR
        {
            internal byte Form;
            internal _UnionFIR InputFIR;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_MATCH_OPTION_0
        {
            internal byte StructureType;
            internal byte NoMatchFinger_Unknown;
            internal byte NoMatchFinger_RT;
            internal byte NoMatchFinger_RI;
            internal byte NoMatchFinger_RM;
            internal byte NoMatchFinger_RR;
            internal byte NoMatchFinger_RL;
            internal byte NoMatchFinger_LT;
            internal byte NoMatchFinger_LI;
            internal byte NoMatchFinger_LM;
            internal byte NoMatchFinger_LR;
            internal byte NoMatchFinger_LL;
            internal uint Reserved1;
            internal uint Reserved2;
            internal uint Reserved3;
            internal uint Reserved4;
            internal uint Reserved5;
            internal uint Reserved6;
            internal uint Reserved7;
            internal uint Reserved8;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_WINDOW_OPTION
        {
            internal uint Length;
            internal uint WindowStyle;
            internal uint ParentWnd;
            internal uint FingerWnd;
            internal _UCBioAPI_CALLBACK_INFO CaptureCallBackInfo;
            internal _UCBioAPI_CALLBACK_INFO FinishCallBackInfo;
            internal unsafe sbyte* CaptionMsg;
            internal unsafe sbyte* CancelMsg;
            internal unsafe _UCBioAPI_WINDOW_OPTION_2* Option2;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_WINDOW_OPTION_2
        {
            internal byte FPForeColorR;
            internal byte FPForeColorG;
            internal byte FPForeColorB;
            internal byte FPBackColorR;
            internal byte FPBackColorG;
            internal byte FPBackColorB;
            internal byte DisableFingerForEnrollRT;
            internal byte DisableFingerForEnrollRI;
            internal byte DisableFingerForEnrollRM;
            internal byte DisableFingerForEnrollRR;
            internal byte DisableFingerForEnrollRL;
            internal byte DisableFingerForEnrollLT;
            internal byte DisableFingerForEnrollLI;
            internal byte DisableFingerForEnrollLM;
            internal byte DisableFingerForEnrollLR;
            internal byte DisableFingerForEnrollLL;
            internal uint Reserved1;
            internal unsafe void* Reserved2;
        }
        [StructLayout(LayoutKind.Explicit)]
        internal struct _UnionFIR
        {
            [FieldOffset(0)]
            internal unsafe uint* FIRinBSP;
            [FieldOffset(0)]
            internal unsafe void* FIR;
            [FieldOffset(0)]
            internal unsafe _UCBioAPI_FIR_TEXTENCODE* TextFIR;
        }
        #endregion
        
        #region Type
        // 각종 기본 정의들 포함 클래스

        public class Type
        {
			public const int FALSE = 0;
			public const int TRUE = 1;
			public const int INVALID_HANDLE = 0;
			// 최대 갯수
			public const int MAX_DEVICE_NUM = 254;

			// Device ID 정의 
			public class DEVICE_ID
            {
                public const short NONE = 0;
                public const short AUTO = 255;
            }

            // Device Name 정의 
            public class DEVICE_NAME
            {
                public const byte FOH01 = 1;
                public const byte FOM01 = 2;
                public const byte FOH03 = 3;
                public const byte HAM500 = 4;
                public const byte FOH01A = 5;
                public const byte FOM01A = 6;
                public const byte FPR02 = 7;
                public const byte FSH01RF = 8;
                public const byte FOH01RF = 9;
                public const byte FR100 = 10;
                public const byte FPR02LFD = 11;
                public const byte FOH01RFL = 12;
                public const byte FSH01SC = 13;
				//2019-11 Added
				public const byte FPR02V30_W = 236;


				public const byte FOH02SC = 18;
                public const byte FOH02RF = 19;
                public const byte FOH02SB = 20;
                public const byte FPR02V30 = 21;
                public const byte FOH02 = 22;
                public const byte FOH02_W = 23;
                public const byte FOH02SC_W = 24;
                public const byte FOH02RF_W = 25;
                public const byte FOH02SB_W = 26;
                public const byte FOH02C = 27;
                public const byte FOH02CSC = 30;
                public const byte FOH02CRF = 31;
                public const byte NUD_FDP02 = 241;
                public const byte NUD_FDU01 = 242;
                public const byte NUD_FDU11 = 243;
                public const byte NUD_FSC01 = 244;
                public const byte NUD_FDU03 = 245;
                public const byte NUD_FDU05 = 246;
                
                public const byte NUD_URU4KB = 161;
                public const byte NUD_FPC6410 = 162;
                
            }

            // Timeout 정의 
            public class TIMEOUT
            {
                public const int INFINITE = 0;
                public const int DEFAULT = -1;
                public const int CONTINUOUS_CAPTURE = -2;


            }

            // Windows Style 정의 
            public class WINDOW_STYLE
            {
                public const int POPUP = 0;
                public const int INVISIBLE = 0x00000001;
                public const int CONTINUOUS = 0x00000002;
                public const int NO_FPIMG = 0x00010000;
                public const int NO_WELCOME = 0x00020000;
                public const int NO_TOPMOST = 0x00040000;
            }

            // Finger ID 정의 
            public enum FINGER_ID
            {
                UNKNOWN = 0,
                RIGHT_THUMB = 1,
                RIGHT_INDEX = 2,
                RIGHT_MIDDLE = 3,
                RIGHT_RING = 4,
                RIGHT_LITTLE = 5,
                LEFT_THUMB = 6,
                LEFT_INDEX = 7,
                LEFT_MIDDLE = 8,
                LEFT_RING = 9,
                LEFT_LITTLE = 10,
            }

            // Callback 함수 프로토타입 정의 
            public delegate uint WINDOW_CALLBACK_0(ref WINDOW_CALLBACK_PARAM_0 pParam0, IntPtr pUserParam);
            public delegate uint WINDOW_CALLBACK_1(ref WINDOW_CALLBACK_PARAM_1 pParam1, IntPtr pUserParam);

            // 보안 레벨 정의 
            public class FIR_SECURITY_LEVEL
            {
                public const int LOWEST = 1;
                public const int LOWER = 2;
                public const int LOW = 3;
                public const int BELOW_NORMAL = 4;
                public const int NORMAL = 5;
                public const int ABOVE_NORMAL = 6;
                public const int HIGH = 7;
                public const int HIGHER = 8;
                public const int HIGHEST = 9;
            }

            // 타입 정의 
            public enum FIR_DATA_TYPE
            {
                RAW = 0,
                INTERMEDIATE = 1,
                PROCESSED = 2,
                ENCRYPTED = 16,
            }

			public enum FIR_FORMAT
			{
				STANDARD = 1,
			}

            // FIR의 목적 정의 
            public enum FIR_PURPOSE
            {
                VERIFY = 1,
                DENTIFY = 2,
                ENROLL = 3,
                ENROLL_FOR_VERIFICATION_ONLY = 4,
                ENROLL_FOR_IDENTIFICATION_ONLY = 5,
                AUDIT = 6,
                UPDATE = 0X10,
            }

            // 이미지 타입 정의 
            public enum IMG_TYPE
            {
                RAW = 1,
                BMP = 2,
                JPG = 3,
            }

            /// <summary>
            /// Union-Type Template Type
            /// </summary>
            public enum TEMPLATE_FORMAT
            {
                /// <summary>
                /// 400바이트 유니온 정형화 팀플릿
                /// </summary>
                TEMPLATE_FORMAT_UNION400 = 0,
                /// <summary>
                /// ISO FCIR 50x Format
                /// </summary>
                TEMPLATE_FORMAT_ISO500 = 1,
                /// <summary>
                /// ISO FCIR 60x Format
                /// </summary>
                TEMPLATE_FORMAT_ISO600 = 2
            }

            // Export 템플릿 크기 정의
            public enum TEMPLATE_TYPE
            {
                SIZE256 = 256,
                SIZE320 = 320,
                SIZE400 = 400,
                SIZE500 = 500,
                SIZE600 = 600,
                SIZE800 = 800,
            }

            //
            public enum LIVE_DETECT_LEVEL
            {
                /// <summary>
                /// 라이브니스 수준정책을 적용하지 않음
                /// </summary>
                LIVE_DETECT_LEVEL_NONE = 0,
                /// <summary>
                /// 손가락을 터치하면 라이브니스 컨트롤을 넘어가서 인증함 (조도가 매우 밝은 환경에서 라이브 인증)
                /// </summary>
                LIVE_DETECT_LEVEL_TOUTCH_ONLY = 1,
                /// <summary>
                /// 라이브로 인증을 판단하는 대표적인 라이브니스 수준 (생체인식 의료기기, 또는 비접촉식 카드 리더기등의 시스템에서는 이 수준을 권고함)
                /// </summary>
                LIVE_DETECT_LEVEL_LOW = 2,
                /// <summary>
                /// 라이브니스 수준 HIGH, 사용자가 매번 손가락을 약간씩 움직여서 하도록 유도함
                /// 이 라이브니스 수준을 디폴트 설정으로 권장하고 있습니다. (생체인식 의료기기, 또는 비접촉식 카드 리더기등의 시스템에서는 이 수준을 권고함)
                /// </summary>
                LIVE_DETECT_LEVEL_HIGH = 3,
                /// <summary>
                /// 라이브니스 수준 HIGHEST, 사용자가 손가락을 조금 더 눌러서 수준을 DPI로 올림
                /// </summary>
                LIVE_DETECT_LEVEL_HIGHEST = 4
            }

            // UCBioAPI_FIR의 구조
            public class FIR
            {
                public uint Format;
                public FIR_HEADER Header;
                public byte[] Data;
            }

            // FIR의 헤더 (공식은 아직 비공개)
            public struct FIR_HEADER
            {
                public uint Length;
                public uint DataLength;
                public ushort Version;
                public ushort DataType;
                public ushort Purpose;
                public ushort Quality;
                public FIR_OPTIONAL_DATA OptionalData;
                public uint Reserved;
            }

            // FIR_HEADER 내의 OptionalData (공식은 아직 비공개)
            public struct FIR_OPTIONAL_DATA
            {
                public uint Length;
                public FIR_UUID_INFO UUIDInfo;
                public uint PIN1;
                public uint PIN2;
                public uint Privilege;
                public uint SiteID;
                public FIR_DATE IssueDate;
                public FIR_DATE ExpireDate;
                public uint Reserved;
            }

            // FIR_HEADEAR 내의 UUIDInfo 정보 
            public struct FIR_UUID_INFO
            {
                public uint Index;
                public byte UUID1;
                public byte UUID2;
                public byte UUID3;
                public byte UUID4;
                public byte UUID5;
                public byte UUID6;
                public byte UUID7;
                public byte UUID8;
                public byte UUID9;
                public byte UUID10;
                public byte UUID11;
                public byte UUID12;
                public byte UUID13;
                public byte UUID14;
                public byte UUID15;
                public byte UUID16;
            }

            // FIR 내의 Date 정보 
            public struct FIR_DATE
            {
                public ushort Year;
                public byte Month;
                public byte Day;
            }

            // FIR_TEXTENCODE의 구조 
            public class FIR_TEXTENCODE
            {
                public Boolean IsWideChar;
                public string TextFIR;
            }

            //FIR 내의 Payload 정보 
            public class FIR_PAYLOAD
            {
                public string Data;
            }

            // UCBioAPI_INPUT_FIR의 구조 
            public class INPUT_FIR
            {
                public INPUT_FIR_FORM Form;
                public UnionFIR InputFIR;
            }

            //FIR이 입력될 때 Offset 정보 
            public enum INPUT_FIR_FORM
            {
                HANDLE = 2,
                FULLFIR = 3,
                TEXTENCODE = 4,
            }

            // UCBioAPI_INIT 내부에 입력되는 구조 (아직 공식은 비공개) 
            public struct INIT_INFO_0
            {
                public uint StructureType;
                public uint MaxFingersForEnroll;
                public uint NecessaryEnrollNum;
                public uint SamplesPerFinger;
                public uint DefaultTimeout;
                public uint SecurityLevelForEnroll;
                public uint SecurityLevelForVerify;
                public uint SecurityLevelForIdentify;
                public uint TemplateFormat;
                public uint LiveDetectLevel;
                public uint Reserved1;
                public uint Reserved2;
            }

            // UCBioAPI 구조체 
            public struct UnionFIR
            {
                public HFIR FIRinBSP;
                public FIR FIR;
                public FIR_TEXTENCODE TextFIR;
            }

            public struct VERSION
            {
                public uint Major;
                public uint Minor;
            }

            public struct WINDOW_CALLBACK_PARAM_0
            {
                public uint Quality;
                public IntPtr ImageBuf;
                public uint DeviceError;
                public uint Reserved1;
                public uint Reserved2;
                public uint Reserved3;
                public uint Reserved4;
                public uint Reserved5;
                public uint Reserved6;
                public uint Reserved7;
                public uint Reserved8;
                public IntPtr ReservedPtr;
            }

            public struct WINDOW_CALLBACK_PARAM_1
            {
                public uint Result;
                public uint StartTime;
                public uint CapTime;
                public uint EndTime;
                public uint Reserved1;
                public uint Reserved2;
                public uint Reserved3;
                public uint Reserved4;
                public uint Reserved5;
                public uint Reserved6;
                public uint Reserved7;
                public uint Reserved8;
                public IntPtr ReservedPtr;
            }

            [StructLayout(LayoutKind.Sequential)]
            public class CALLBACK_INFO_0
            {
                internal uint CallBackType;
                [MarshalAs(UnmanagedType.FunctionPtr)]
                public WINDOW_CALLBACK_0 CallBackFunction;
                public IntPtr UserCallBackParam;

                public CALLBACK_INFO_0()
                {
                    this.CallBackType = 0;
                    this.CallBackFunction = null;
                    this.UserCallBackParam = IntPtr.Zero;
                }
            }

            [StructLayout(LayoutKind.Sequential)]
            public class CALLBACK_INFO_1
            {
                internal uint CallBackType;
                [MarshalAs(UnmanagedType.FunctionPtr)]
                public WINDOW_CALLBACK_1 CallBackFunction;
                public IntPtr UserCallBackParam;

                public CALLBACK_INFO_1()
                {
                    this.CallBackType = 1;
                    this.CallBackFunction = null;
                    this.UserCallBackParam = IntPtr.Zero;
                }
            }

            // Capture/Enroll/Verify에서 사용하는 WINDOW_OPTION 정의 
            public class WINDOW_OPTION
            {
                public uint WindowStyle;
                public uint ParentWnd;
                public uint FingerWnd;
                public CALLBACK_INFO_0 CaptureCallBackInfo;
                public CALLBACK_INFO_1 FinishCallBackInfo;
                public string CaptionMsg;
                public string CancelMsg;
                public WINDOW_OPTION_2 Option2;
                public IntPtr Reserved1;
                public IntPtr Reserved2;

                public unsafe WINDOW_OPTION()
                {
                    WindowStyle = 0;
                    ParentWnd = 0;
                    FingerWnd = 0;
                    CaptureCallBackInfo = null;
                    FinishCallBackInfo = null;
                    CaptionMsg = null;
                    CancelMsg = null;
                    Option2 = null;
                    Reserved1 = new IntPtr((void*)0);
                    Reserved2 = new IntPtr((void*)0);
                }

            }

            // WINDOW_OPTION 내부의 Option2 정보 
            public class WINDOW_OPTION_2
            {
                public uint Reserved1;
                public IntPtr Reserved2;
                public byte[] FPForeColor = new byte[3];    // FPForeColorR, FPForeColorG, FPForeColorB
                public byte[] FPBackColor = new byte[3];    // FPBackColorR, FPBackColorG, FPBackColorB

                public byte[] DisableFingerForEnroll = new byte[10];

            }

            // VerifyMatchEx에서 사용하는 MATCH_OPTION 정의
            public class MATCH_OPTION_0
            {
                public byte StructureType;
                public uint Reserved1;
                public uint Reserved2;
                public uint Reserved3;
                public uint Reserved4;
                public uint Reserved5;
                public uint Reserved6;
                public uint Reserved7;
                public uint Reserved8;
                public byte[] NoMatchFinger = new byte[11];
            }

            // 핸들 정의
            public class HFIR
            {
                public uint hFIR;
                [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
                private static extern uint UCBioAPI_FreeFIRHandle(
                    uint hFIR //!< The opaque handle value.
                );

                public HFIR()
                {
                    hFIR = 0;
                }
                public HFIR(uint hNewFIR)
                {
                    hFIR = hNewFIR;
                }

                ~HFIR()
                {
                    if (hFIR != 0)
                    {
                        UCBioAPI_FreeFIRHandle(hFIR);
                    }

                }
            }

            // Device 기본 정보
            public struct DEVICE_INFO_0
            {
                public uint StructureType;
                public uint ImageWidth;
                public uint ImageHeight;
                public uint Brightness;
                public uint Contrast;
                public uint Gain;
            }

            // Device Extension 정보
            public struct DEVICE_INFO_EX
            {
                public short NameID;
                public ushort Instance;
                public string Name;
                public string Description;
                public string Dll;
                public string Sys;
                public uint Brightness;
                public uint Contrast;
                public uint Gain;
                public uint Reserved1;
                public uint Reserved2;
                public uint Reserved3;
                public uint Reserved4;
                public uint Reserved5;
                public uint Reserved6;
                public uint Reserved7;
                public uint Reserved8;
            }
        }
        #endregion

    // Export 오브젝트 정의
    public partial class Export
    {
        #region API_Function
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FIRToTemplate(
            uint						hHandle,				//!< The opaque handle value.
            _UCBioAPI_INPUT_FIR*	    piFIR,					//!< A pointer to UCB_INPUT_FIR structure that contain CapturedFIR to extract.
            _UCBioAPI_EXPORT_DATA*	    pExportData,			//!< A pointer to the EXPORT_DATA that have to be exported [out].
            Type.TEMPLATE_TYPE			nExportType				//!< TEMPLATE PRODUCT TYPE
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_TemplateToFIR(
            uint	hHandle,				//!< The opaque handle value.					
            byte*	pFDxData,				//!< A pointer to ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template [out].		
            uint	nFDxDataSize,	    	//!< Data size of input source.				
            uint	nFDxDataType,			//!< Data type of input source.				
            ushort	nPurpose,				//!< Specifies the purpose of the capturing.	
            uint*	phProcessedFIR			//!< A pointer to the Processed FIR [out].
        );

        [DllImport("SwitchCV.dll", EntryPoint = "UCBioAPI_TemplateToFIRPEx", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_TemplateToFIREx(
            uint	hHandle,				//!< The opaque handle value.					
            byte*	pFDxData,				//!< A pointer to ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template [out].
            uint	nFDxDataSize,    		//!< Data size of input source.				
            uint	nFDxTemplateSize,		//!< Template size of input source.			
            uint	nFDxDataType,			//!< Data type of input source.				
            ushort	nPurpose,				//!< Specifies the purpose of the capturing.	
            uint*	phProcessedFIR			//!< A pointer to the Processed FIR [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_ImportDataToFIR(
            uint						hHandle,				//!< The opaque handle value.					
            _UCBioAPI_EXPORT_DATA*	    pExportData,			//!< A pointer to the EXPORT_DATA that have to be imported.
            ushort						nPurpose,				//!< Specifies the purpose of the capturing.	
            uint*						phProcessedFIR			//!< A pointer to the Processed FIR [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_ImportDataToFIREx(
            uint						hHandle,				//!< The opaque handle value.					
            _UCBioAPI_EXPORT_DATA*	    pExportData,			//!< A pointer to the EXPORT_DATA that have to be imported.
            ushort						nPurpose,				//!< Specifies the purpose of the capturing.	
            ushort						nDataType,				//!< Specifies the Processing Method of FIR	
            uint*						phProcessedFIR,			//!< A pointer to the Processed FIR [out].
            void*						pReserved				//!< Currently unused and should be set to zero
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FreeExportData(
            _UCBioAPI_EXPORT_DATA* pExportData //!< A pointer to EXPORT_DATA.
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_ImportBioAPIOpaqueToFIRHandle(
            uint  hHandle,				    //!< The opaque handle value.					
            byte* pBioAPIOpaqueData,	    //!< A pointer to BioApi Opaque FIR / BioAPI Template FIR / BioAPI Extended FIR [out].		
            uint* phFIR,					//!< A pointer to Processed FIR [out].
            void* oReserved				    //!< Currently unused and should be set to zero
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_AuditFIRToImage(
            uint						    hHandle,				//!< The opaque handle value.
            _UCBioAPI_INPUT_FIR*	        piAuditFIR,				//!< A pointer to UCBIOAPI_INPUT_FIR structure containing AuditFIR.	
            _UCBioAPI_EXPORT_AUDIT_DATA* pExportAuditData		//!< A pointer to the EXPORT_AUDIT_DATA that have to be exported [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_ImageToAuditFIR(
            uint						    hHandle,					//!< The opaque handle value.
            _UCBioAPI_EXPORT_AUDIT_DATA*     pExportAuditData,			//!< A pointer to the EXPORT_AUDIT_DATA that have to be imported.
            uint*						    phAuditFIR					//!< A pointer to the Processed FIR [out].
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_FreeExportAuditData(
            _UCBioAPI_EXPORT_AUDIT_DATA* pExportAuditData		//!< A pointer to EXPORT_AUDIT_DATA that have to be freed.
        );

        #endregion
        #region Constructor/Destructor

        public Export(UCBioAPI UCBioBSP)
        {
            m_hUCBioBSP = UCBioBSP.m_hUCBioBSP;
        }

        #endregion
        #region Members
        internal uint m_hUCBioBSP;
        #endregion

        #region Export API Functions

        #region FIRToTemplate
        /// <summary>
        /// Extracts a fingerprint ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template from the RAW-FIR / Intermediate-FIR / Encrypted-FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// [in] A pointer to UCB_INPUT_FIR structure that contain CapturedFIR to extract.
        /// </param>
        /// <param name="ExportData">
        /// [out] The result of extraction data. <para>It contains templates of each fingers.</para>
        /// </param>
        /// <param name="ExportType">
        /// [in] The type of product that you want to extract.
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint FIRToTemplate(
            Type.HFIR CapturedFIR,
            out EXPORT_DATA ExportData,			
            Type.TEMPLATE_TYPE ExportType
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            return FIRToTemplate(
                tmpCapturedFIR,
                out ExportData,
                ExportType
                );
        }

        /// <summary>
        /// Extracts a fingerprint ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template from the RAW-FIR / Intermediate-FIR / Encrypted-FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// [in] A pointer to UCB_INPUT_FIR structure that contain CapturedFIR to extract.
        /// </param>
        /// <param name="ExportData">
        /// [out] The result of extraction data. <para>It contains templates of each fingers.</para>
        /// </param>
        /// <param name="ExportType">
        /// [in] The type of product that you want to extract.
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint FIRToTemplate(
            Type.FIR CapturedFIR,
            out EXPORT_DATA ExportData,			
            Type.TEMPLATE_TYPE ExportType
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            return FIRToTemplate(
                tmpCapturedFIR,
                out ExportData,
                ExportType
                );
        }

        /// <summary>
        /// Extracts a fingerprint ANSI-FIR377 / ISO-FIR378 / INCITS-FIR378 template from the RAW-FIR / Intermediate-FIR / Encrypted-FIR.
        /// </summary>
        /// <param name="CapturedFIR">
        /// [in] A pointer to UCB_INPUT_FIR structure that contain CapturedFIR to extract.
        /// </param>
        /// <param name="ExportData">
        /// [out] The result of extraction data. <para>It contains templates of each fingers.</para>
        /// </param>
        /// <param name="ExportType">
        /// [in] The type of product that you want to extract.
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint FIRToTemplate(
            Type.FIR_TEXTENCODE CapturedFIR,
            out EXPORT_DATA ExportData,			
            Type.TEMPLATE_TYPE ExportType
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            return FIRToTemplate(
                tmpCapturedFIR,
                out ExportData,
                ExportType
                );
        }
        #endregion
        #region ImportDataToFIR
        /// <summary>
        /// Create a Processed FIR from the specified ExportData.
        /// </summary>
        /// <param name="ExportData">
        /// [in] A pointer to the EXPORT_DATA that have to be imported.
        /// </param>
        /// <param name="Purpose">
        /// [in] Specifies the purpose of the capturing.
        /// </param>
        /// <param name="ProcessedFIR">A pointer to the Processed FIR [out].</param>
        /// <returns>
        /// If this function succeeds,  ERROR_NONE is returned. Otherwise, an error code is returned. 
        /// </returns>
        public uint ImportDataToFIR(
            EXPORT_DATA ExportData,
            Type.FIR_PURPOSE Purpose,
            out Type.HFIR ProcessedFIR
        )
        {
            return ImportDataToFIREx(
                ExportData,
                Purpose,
                Type.FIR_DATA_TYPE.PROCESSED,
                out ProcessedFIR
                );
        }

        #endregion
        #region AuditFIRToImage
        /// <summary>
        /// Retrieves ExportAuditData (image data) from the RAW-FIR, or Intermediate-FIR, or Encrypted-FIR. 
        /// </summary>
        /// <param name="AuditFIR">
        /// [in] A pointer to UCBIOAPI_INPUT_FIR structure containing AuditFIR.	
        /// </param>
        /// <param name="ExportAuditData">
        /// [out] If this function succeeds,  ERROR_NONE is returned. Otherwise, an error code is returned. 
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AuditFIRToImage(
            Type.HFIR AuditFIR,
            out EXPORT_AUDIT_DATA ExportAuditData
        )
        {
            Type.INPUT_FIR tmpAuditFIR = new Type.INPUT_FIR();
            tmpAuditFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpAuditFIR.InputFIR.FIRinBSP = AuditFIR;

            return AuditFIRToImage(
                (AuditFIR != null) ? tmpAuditFIR : null,
                out ExportAuditData
                );
        }

        /// <summary>
        /// Retrieves ExportAuditData (image data) from the RAW-FIR, or Intermediate-FIR, or Encrypted-FIR. 
        /// </summary>
        /// <param name="AuditFIR">
        /// A pointer to UCBIOAPI_INPUT_FIR structure containing AuditFIR.	
        /// </param>
        /// <param name="ExportAuditData">
        /// [out] If this function succeeds,  ERROR_NONE is returned. Otherwise, an error code is returned. 
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AuditFIRToImage(
            Type.FIR AuditFIR,
            out EXPORT_AUDIT_DATA ExportAuditData
        )
        {
            Type.INPUT_FIR tmpAuditFIR = new Type.INPUT_FIR();
            tmpAuditFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpAuditFIR.InputFIR.FIR = AuditFIR;

            return AuditFIRToImage(
                (AuditFIR != null) ? tmpAuditFIR : null,
                out ExportAuditData
                );
        }

        /// <summary>
        /// Retrieves ExportAuditData (image data) from the RAW-FIR, or Intermediate-FIR, or Encrypted-FIR. 
        /// </summary>
        /// <param name="AuditFIR">
        /// [in] A pointer to UCBIOAPI_INPUT_FIR structure containing AuditFIR.	
        /// </param>
        /// <param name="ExportAuditData">
        /// [out] If this function succeeds,  ERROR_NONE is returned. Otherwise, an error code is returned. 
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AuditFIRToImage(
            Type.FIR_TEXTENCODE AuditFIR,
            out EXPORT_AUDIT_DATA ExportAuditData
        )
        {
            Type.INPUT_FIR tmpAuditFIR = new Type.INPUT_FIR();
            tmpAuditFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpAuditFIR.InputFIR.TextFIR = AuditFIR;

            return AuditFIRToImage(
                (AuditFIR != null) ? tmpAuditFIR : null,
                out ExportAuditData
                );
        }
        #endregion
        #endregion

        #region Export 구조체 정의
        // ExportData로부터 Finger 정보 Export
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_FINGER_BLOCK
        {
            internal uint Length;
            internal byte FingerID;
            internal unsafe _UCBioAPI_TEMPLATE_BLOCK* Template;
        }

        // ExportData로부터 Template 정보 Export
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_TEMPLATE_BLOCK
        {
            internal uint Length;
            internal unsafe byte* Data;
        }

        // GetExportData로부터 Audit Export
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_AUDIT_DATA
        {
            internal uint Length;
            internal byte FingerID;
            internal unsafe _UCBioAPI_IMAGE_DATA* Image;		// Sample수만큼의 정보를 체크
        }

        // GetExportData로부터 Export Data를 Import
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_EXPORT_DATA
        {
            internal uint Length;
            internal uint TemplateType;
            internal byte FingerNum;
            internal byte DefaultFingerID;
            internal byte SamplesPerFinger;
            internal byte Reserved;
            internal unsafe _UCBioAPI_FINGER_BLOCK* FingerInfo;		// Finger수만큼의 정보를 체크
        }

        // ExportAuditFIRToImage를 사용하여 이미지 정보 Export
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_IMAGE_DATA
        {
            internal uint   Length;
            internal unsafe byte* Data;
        }

        // ExportAuditFIRToImage로부터 Export Audit Data를 Import
        [StructLayout(LayoutKind.Sequential)]
        internal struct _UCBioAPI_EXPORT_AUDIT_DATA
        {
            internal uint Length;
            internal byte FingerNum;
            internal byte SamplesPerFinger;
            internal uint ImageWidth;
            internal uint ImageHeight;
            internal unsafe _UCBioAPI_AUDIT_DATA* AuditData;			// Finger수만큼의 정보를 체크
            internal uint Reserved;
        }
        #endregion
        
        #region Export
        // Export 정의
            public struct AUDIT_DATA
            {
                public byte FingerID;
                public IMAGE_DATA[] Image;
            }
            public struct EXPORT_AUDIT_DATA
            {
                public byte FingerNum;
                public byte SamplesPerFinger;
                public uint ImageWidth;
                public uint ImageHeight;
                public AUDIT_DATA[] AuditData;
                public uint Reserved;
            }
            public struct EXPORT_DATA
            {
                public uint TemplateType;
                public byte FingerNum;
                public byte DefaultFingerID;
                public byte SamplesPerFinger;
                public byte Reserved;
                public FINGER_BLOCK[] FingerInfo;
            }
            public struct FINGER_BLOCK
            {
                public byte FingerID;
                public TEMPLATE_BLOCK[] Template;
            }
            public struct IMAGE_DATA
            {
                public byte[] Data;
            }
            public struct TEMPLATE_BLOCK
            {
                public byte[] Data;
            }
        #endregion
    }
    // FastSearch 오브젝트 정의
    public partial class FastSearch
    {
        #region API_Function

        // FastSearch Engine 초기화 함수
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_InitFastSearchEngine(
            uint hHandle //!< The opaque handle value.
        );

        // FastSearch Engine 종료 함수
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_TerminateFastSearchEngine(
            uint hHandle //!< The opaque handle value.
        );

        // FastSearch Init Info 설정
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SetFastSearchInitInfo(
            uint hHandle,				//!< The opaque handle value.					
            byte nStructureType,		//!< The data structure type.					
            void* pInitInfo             //!< The pointer of information structure plane.
        );

        // 초기화 정보의 Get 함수(옵션)
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetFastSearchInitInfo(
            uint hHandle,				//!< The opaque handle value.					
            byte nStructureType,		//!< The data structure type.					
            void* pInitInfo
        );

        // DB안에 Fastsearch가 가능한 형태로 FIR 저장
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_AddFIRToFastSearchDB(
            uint					hHandle,		//!< The opaque handle value.								
            _UCBioAPI_INPUT_FIR*	pInputFIR,		//!< A pointer to an UCBIOAPI_INPUT_FIR structure containing CapturedFIR. 	
            uint					nUserID,		//!< The user ID for adding a template.					
            SAMPLE_INFO*            pSampleInfo		//!< The pointer of finger codes for additional samples that are recorded in succession and added to fast search database.
        );

        // DB에서 지문 정보 지우기
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_RemoveFpFromFastSearchDB(
            uint			hHandle,		//!< The opaque handle value.					
            FP_INFO*		pFpInfo			//!< The fingerprint information structure.
        );

        // DB안에 존재하는 특정 아이디 삭제
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_RemoveUserFromFastSearchDB(
            uint hHandle,		//!< The opaque handle value.						
            uint nUserID		//!< The userID to be deleted.
        );

        // DB안에 있는 Template과 FIR을 비교해서 일치여부 판단 T:1 비교
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_IdentifyFIRFromFastSearchDB(
            uint					hHandle,			//!< The opaque handle value.					
            _UCBioAPI_INPUT_FIR*	pInputFIR,			//!< A pointer to an UCBIOAPI_INPUT_FIR structure containing CapturedFIR.
            uint					nSecuLevel,			//!< Sets a security level for searching (From 1 to 9).
            FP_INFO*				pFpInfo,			//!< A pointer to the fingerprint information structure identified (out).
            void*					pCallbackInfo		//!< A pointer to the callback function information structure.
        );

        // DB의 파일 초기화
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_ClearFastSearchDB(
            uint hHandle //!< The opaque handle value.						
        );

        // DB를 파일형태로 저장
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SaveFastSearchDBToFile(
            uint	  hHandle,		//!< The opaque handle value.							
            sbyte*   szFilepath		//!< The save file path and its name to save template data.
        );

        // DB를 파일로부터 로드
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_LoadFastSearchDBFromFile(
            uint		hHandle,		//!< The opaque handle value.						
            sbyte*		szFilepath		//!< The save file path and its name to load template data.
        );

        // DB로부터 저장된 데이터 수 확인
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetFpCountFromFastSearchDB(
            uint	hHandle,		//!< The opaque handle value.							
            uint*	pDataCount		//!< A pointer to variable that contains the total number of data [out].
        );

        // DB로부터 특정 인덱스의 데이터 불러오기
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_GetFpInfoFromFastSearchDB(
            uint			hHandle,		//!< The opaque handle value.										
            uint			nDataIndex,		//!< The index of a data to retrieve.						
            FP_INFO*		pFpInfo			//!< A pointer to the fingerprint information structure.
        );

        // DB에 데이터 존재여부 확인
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_CheckFpExistInFastSearchDB(
            uint			hHandle,	//!< The opaque handle value.							
            FP_INFO*		pFpInfo,	//!< A pointer to the fingerprint information structure. 		
            int*			pExist		//!< Returns true if a matched data exists,[out].
        );

        #endregion
        #region Constructor/Destructor
        public FastSearch(UCBioAPI UCBioBSP)
        {
            m_hUCBioBSP = UCBioBSP.m_hUCBioBSP;
        }

        ~FastSearch()
        {
            TerminateEngine();
        }

        #endregion
        #region Members
        internal uint m_hUCBioBSP;
        #endregion

        #region FastSearch API Functions

        #region InitEngine
        public uint InitEngine()
        {
            return UCBioAPI_InitFastSearchEngine(
                m_hUCBioBSP
            );
        }

        #endregion
        #region TerminateEngine
        public uint TerminateEngine()
        {
            return UCBioAPI_TerminateFastSearchEngine(
                m_hUCBioBSP
            );
        }
        #endregion
        #region GetInitInfo
        public unsafe uint GetInitInfo(
            out INIT_INFO_0 InitInfo0
        )
        {
            uint result = 0;

            INIT_INFO_0 tmpInitInfo = new INIT_INFO_0();
            tmpInitInfo.StructureType = 0;
            result = UCBioAPI_GetFastSearchInitInfo(m_hUCBioBSP, 0, &tmpInitInfo);
            InitInfo0 = tmpInitInfo;

            return result;
        }

        #endregion
        #region SetInitInfo
        public unsafe uint SetInitInfo(
            INIT_INFO_0 InitInfo0
        )
        {
            INIT_INFO_0 tmpInitInfo = InitInfo0;
            tmpInitInfo.StructureType = 0;
            return UCBioAPI_SetFastSearchInitInfo(m_hUCBioBSP, 0, &tmpInitInfo);
        }

        #endregion
        #region AddFIR
        /// <summary>
        /// Adds a fingerprint (PROCESSED-FIR format) to a fast search DB.
        /// </summary>
        /// <remarks>
        /// Once the template data is added to the fast search DB, it is immediately ready to identify.
        /// <para>Because this function don't check the Purpose, any PROCESSED-FIR can be added.</para>
        /// </remarks>
        /// <param name="CapturedFIR"></param>
        /// <param name="UserID">The unique ID of a template for adding to memory DB.</param>
        /// <param name="SampleInfo"></param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AddFIR(
            Type.HFIR CapturedFIR,
            uint UserID,
            out FP_INFO[] SampleInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            return AddFIR(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                UserID,
                out SampleInfo
                );
        }

        /// <summary>
        /// Adds a fingerprint (PROCESSED-FIR format) to a fast search DB.
        /// </summary>
        /// <remarks>
        /// Once the template data is added to the fast search DB, it is immediately ready to identify.
        /// <para>Because this function don't check the Purpose, any PROCESSED-FIR can be added.</para>
        /// </remarks>
        /// <param name="CapturedFIR"></param>
        /// <param name="UserID">The unique ID of a template for adding to memory DB.</param>
        /// <param name="SampleInfo"></param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AddFIR(
            Type.FIR CapturedFIR,
            uint UserID,
            out FP_INFO[] SampleInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            return AddFIR(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                UserID,
                out SampleInfo
                );
        }

        /// <summary>
        /// Adds a fingerprint (PROCESSED-FIR format) to a fast search DB.
        /// </summary>
        /// <remarks>
        /// Once the template data is added to the fast search DB, it is immediately ready to identify.
        /// <para>Because this function don't check the Purpose, any PROCESSED-FIR can be added.</para>
        /// </remarks>
        /// <param name="CapturedFIR"></param>
        /// <param name="UserID">The unique ID of a template for adding to memory DB.</param>
        /// <param name="SampleInfo"></param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint AddFIR(
            Type.FIR_TEXTENCODE CapturedFIR,
            uint UserID,
            out FP_INFO[] SampleInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            return AddFIR(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                UserID,
                out SampleInfo
                );
        }

        #endregion
        #region RemoveFp
        /// <summary>
        /// Removes a fingerprint template from a fast search DB.
        /// </summary>
        /// <param name="FpInfo">The fingerprint information to be deleted.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint RemoveFp(
            FP_INFO FpInfo
        )
        {
            return UCBioAPI_RemoveFpFromFastSearchDB(
                m_hUCBioBSP, &FpInfo
            );
        }

        /// <summary>
        /// Removes a fingerprint template from a fast search DB.
        /// </summary>
        /// <param name="UserID">The user ID for the fingerprint template.</param>
        /// <param name="FingerID">
        /// The finger ID of the fingerprint template.
        /// <para>See the UCBioAPIType.FINGER_ID structure for details.</para>
        /// </param>
        /// <param name="SampleNumber">
        /// Specifies which sample sets the removal target from samples of 1 finger.
        /// <para>The value starts from 0.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint RemoveFp(
            uint UserID,
            byte FingerID,
            byte SampleNumber
        )
        {
            FP_INFO FpInfo = new FP_INFO();
            FpInfo.ID = UserID;
            FpInfo.FingerID = FingerID;
            FpInfo.SampleNumber = SampleNumber;
            return UCBioAPI_RemoveFpFromFastSearchDB(
                m_hUCBioBSP, &FpInfo
            );
        }
        #endregion
        #region RemoveUser

        /// <summary>
        /// Removes all pieces of fingerprint of a particular user from the fast search DB.
        /// </summary>
        /// <param name="nUserID">The user ID for the template for removal.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint RemoveUser(
            uint nUserID
        )
        {
            return UCBioAPI_RemoveUserFromFastSearchDB(
                m_hUCBioBSP, nUserID
            );
        }
        #endregion
        #region Identify

        /// <summary>
        /// Verifies whether or not the PROCESSED-FIR matches with fingerprints in a fast search DB.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OprionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="SecuLevel">Sets a security level for searching (From 1 to 9).</param>
        /// <param name="FpInfo">If identification is successful, A pointer to the fingerprint information structure. [out]</param>
        /// <param name="CallbackInfo">A pointer to the callback function information structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Identify(
            Type.HFIR CapturedFIR,
            uint SecuLevel,
            out FP_INFO FpInfo,
            CALLBACK_INFO_0 CallbackInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.HANDLE;
            tmpCapturedFIR.InputFIR.FIRinBSP = CapturedFIR;

            return Identify(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                SecuLevel,
                out FpInfo,
                CallbackInfo
                );
        }

        /// <summary>
        /// Verifies whether or not the PROCESSED-FIR matches with fingerprints in a fast search DB.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OprionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="SecuLevel">Sets a security level for searching (From 1 to 9).</param>
        /// <param name="FpInfo">If identification is successful, A pointer to the fingerprint information structure. [out]</param>
        /// <param name="CallbackInfo">A pointer to the callback function information structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Identify(
            Type.FIR CapturedFIR,
            uint SecuLevel,
            out FP_INFO FpInfo,
            CALLBACK_INFO_0 CallbackInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.FULLFIR;
            tmpCapturedFIR.InputFIR.FIR = CapturedFIR;

            return Identify(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                SecuLevel,
                out FpInfo,
                CallbackInfo
                );
        }

        /// <summary>
        /// Verifies whether or not the PROCESSED-FIR matches with fingerprints in a fast search DB.
        /// </summary>
        /// <param name="CapturedFIR">
        /// An UCBioAPIType.INPUT_FIR structure that Contains CapturedFIR. <para>The OprionalData must exist in the CapturedFIR.</para>
        /// </param>
        /// <param name="SecuLevel">Sets a security level for searching (From 1 to 9).</param>
        /// <param name="FpInfo">If identification is successful, A pointer to the fingerprint information structure. [out]</param>
        /// <param name="CallbackInfo">A pointer to the callback function information structure.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint Identify(
            Type.FIR_TEXTENCODE CapturedFIR,
            uint SecuLevel,
            out FP_INFO FpInfo,
            CALLBACK_INFO_0 CallbackInfo
        )
        {
            Type.INPUT_FIR tmpCapturedFIR = new Type.INPUT_FIR();
            tmpCapturedFIR.Form = Type.INPUT_FIR_FORM.TEXTENCODE;
            tmpCapturedFIR.InputFIR.TextFIR = CapturedFIR;

            return Identify(
                (CapturedFIR != null) ? tmpCapturedFIR : null,
                SecuLevel,
                out FpInfo,
                CallbackInfo
                );
        }

        #endregion
        #region ClearDB

        /// <summary>
        /// Removes all pieces of fingerprint data from the fast search DB.
        /// </summary>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public uint ClearDB()
        {
            return UCBioAPI_ClearFastSearchDB(
                m_hUCBioBSP
            );
        }

        #endregion
        #region SaveDBToFile

        /// <summary>
        /// Saves the fast search DB to the specified file.
        /// </summary>
        /// <param name="szFilepath">The file path to save.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint SaveDBToFile(
            string szFilepath
        )
        {
            uint result = 0;

            sbyte* lpszFilePath = (sbyte*)Marshal.StringToHGlobalAnsi(szFilepath);
            result = UCBioAPI_SaveFastSearchDBToFile(m_hUCBioBSP, lpszFilePath);
            Marshal.FreeHGlobal((IntPtr)lpszFilePath);

            return result;
        }

        #endregion
        #region LoadDBFromFile

        /// <summary>
        /// Loads the fast search DB from the specified file.
        /// </summary>
        /// <param name="szFilepath">The file path to load.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint LoadDBFromFile(
            string szFilepath
        )
        {
            uint result = 0;

            sbyte* lpszFilePath = (sbyte*)Marshal.StringToHGlobalAnsi(szFilepath);
            result = UCBioAPI_LoadFastSearchDBFromFile(m_hUCBioBSP, lpszFilePath);
            Marshal.FreeHGlobal((IntPtr)lpszFilePath);

            return result;
        }

        #endregion
        #region GetFpCount

        /// <summary>
        /// Gets the total number of data in the fast search DB.
        /// </summary>
        /// <param name="DataCount">
        /// A pointer to the total number of data in the fast search DB.
        /// <para>Only the number of data for the finger disabled fingerprints is calculated.</para>
        /// </param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint GetFpCount(
            out uint DataCount
        )
        {
            uint result = 0;

            uint tmpDataCount;
            result = UCBioAPI_GetFpCountFromFastSearchDB(m_hUCBioBSP, &tmpDataCount);
            DataCount = tmpDataCount;

            return result;
        }
        #endregion
        #region CheckFpExist

        /// <summary>
        /// Checks whether or not the fingerprint template matches with templates in a fast search DB.
        /// </summary>
        /// <param name="FpInfo">A pointer to the fingerprint information structure.</param>
        /// <param name="Exist">A pointer that returns whether a matched data exists.</param>
        /// <returns>
        /// If the function succeeds, the return value is ERROR_NONE. 
        /// Otherwise, see the return values for the corresponding error value.
        /// </returns>
        public unsafe uint CheckFpExist(
            FP_INFO FpInfo,
            out bool Exist
        )
        {
            uint result = 0;

            int tmpExist;
            result = UCBioAPI_CheckFpExistInFastSearchDB(m_hUCBioBSP, &FpInfo, &tmpExist);
            Exist = tmpExist == 0 ? false : true;

            return result;
        }
        #endregion
        #endregion

        #region FastSearch 구조체 정의
        // FastSearch의 Callback 정보
        public struct CALLBACK_PARAM_0
        {
            public uint TotalCount;
            public uint MatchedIndex;
            public uint MatchedScore;
            public uint Reserved1;
            public uint Reserved2;
            public uint Reserved3;
            public IntPtr Reserved4;
        }

        // FastSearch 관련 구조체들 정의
        public struct FP_INFO
        {
            public uint ID;
            public byte FingerID;
            public byte SampleNumber;
            public uint Reserved1;
            public uint Reserved2;
        }

        // FASTSERACH Engine 초기화시 필요한 정보
        public struct INIT_INFO_0
        {
            public uint StructureType;
            public uint UseGroupMatch;
            public uint MatchMethod;
            public uint Researved1;
            public uint Researved2;
            public uint Researved3;
            public uint Researved4;
            public uint Researved5;
            public IntPtr Researved6;
        }

        // FastSearch Engine 을 사용하기 위한 입력 정보
        public struct SAMPLE_COUNT
        {
            public byte Unknown;
            public byte RT;
            public byte RI;
            public byte RM;
            public byte RR;
            public byte RL;
            public byte LT;
            public byte LI;
            public byte LM;
            public byte LR;
            public byte LL;
        }
        public struct SAMPLE_INFO
        {
            public uint ID;
            public SAMPLE_COUNT SampleCount;
        }
        #endregion

        #region FastSearch 상수 정의

        // Callback 함수 정의
        [StructLayout(LayoutKind.Sequential)]
        public class CALLBACK_INFO_0
        {
            internal uint CallBackType;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public FASTSEARCH_CALLBACK CallBackFunction;
            public IntPtr UserCallBackParam;

            public CALLBACK_INFO_0()
            {
                this.CallBackType = 0;
                this.CallBackFunction = null;
                this.UserCallBackParam = IntPtr.Zero;
            }
        }

        // FastSearch의 Callback에서 주는 명령어
        public class CALLBACK_RETURN
        {
            public const uint OK = 0;
            public const uint STOP = 1;
        }

        public delegate uint FASTSEARCH_CALLBACK(ref CALLBACK_PARAM_0 pParam0, IntPtr pUserParam);
        #endregion
    }
    // SmartCard 오브젝트 정의
    public partial class SmartCard
    {
        #region API_Function
        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_SC_RFPowerOn(
            uint	hHandle,				//!< The opaque handle value.
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_SC_RFPowerOff(
            uint hHandle,				//!< The opaque handle value.
            ushort wLed				//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_RFFunction(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pCmdBuff,				//!< Command buffer(byte)
            ushort	nCmdLen,				//!< Command buffer length
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Length of buffer to receive the result of the command
            ushort	hamLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReadSerial(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReadBlock(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,	    		//!< Sector number to read
            byte	BlockNum,				//!< Block number to read
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_WriteBlock(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number to write
            byte	BlockNum,				//!< Block number to write
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Data buffer(16 bytes) to write
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReadSector(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number to read
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_WriteSector(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number to write
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Data buffer(64 data bytes, not including sector trailer block) to write
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReadSectorFieldContent(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	StartSectorNum,			//!< Start sector number to read
            byte	EndSectorNum,			//!< End Sector number to read
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_WriteSectorFieldContent(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	StartSectorNum,			//!< Start sector number to write
            byte	EndSectorNum,			//!< End sector number to write
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Data buffer(64 data bytes, not including sector trailer block) to write
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_PreValue(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number where to write a value block
            byte	BlockNum,				//!< Block number where to write a value block
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Value buffer(4 data bytes) to write
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReadValue(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number where to write a value block
            byte	BlockNum,				//!< Block number where to write a value block
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_IncrementValue(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number where a value block exists
            byte	BlockNum,				//!< Block number where a value block exists
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Value buffer(4 data bytes) to increase the specified block's value by
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_DecrementValue(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number where a value block exists
            byte	BlockNum,				//!< Block number where a value block exists
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	pData,					//!< Value buffer(4 data bytes) to increase the specified block's value by
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_WriteSectorTrailer(
            uint	hHandle,				//!< The opaque handle value.
            byte	AuthMode,				//!< AuthMode
            byte	SectorNum,				//!< Sector number to write
            byte*	KeyValue,				//!< Authentication key buffer (6 bytes), if NULL, this function authenticates as default key, 0xffffffffffff
            byte*	NewAccessBit,			//!< Buffer(4 bytes) to change Access bit, if NULL, not change
            byte*	NewKeyA,				//!< Buffer(6 bytes) to change KeyA Value, if NULL, not change
            byte*	NewKeyB,				//!< Buffer(6 bytes) to change KeyB Value, if NULL, not change
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_ReqA(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_WupA(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern uint UCBioAPI_SC_HaltA(
            uint	hHandle,				//!< The opaque handle value.
            ushort wLed                     //!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_Select(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pResultBuff,			//!< Buffer(byte) to receive the result of the command
            ushort*	nResultLen,				//!< [IN/OUT] Buffer length to receive the result of the command
            ushort	wLed					//!< Reader LED display behavior
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_Rats(
            uint	hHandle,				//!< The opaque handle value.					
            byte	fsdi,					//!< Frame Size for proximity Card Device
            byte	cid,					//!< Card Identifier
            byte*	pResultBuff,			//!< A pointer to the result data buffer. 
            ushort*	nResultLen,				//!< The length of a result data buffer. 	
            ushort	wLed					//!< Reader LED display behavior. 	
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_PpsRequest(
            uint	hHandle,				//!< The opaque handle value.			
            byte	cid,					//!< Card Identifier
            byte	pps0,					//!< 0x11 : Baud rate:PCD -> PICCD = 424kBit/s, PICC -> PCD = 424kBit/s
            byte	pps1,					//!< 0x11 : Baud rate
            byte*	pResultBuff,			//!< A pointer to the result data buffer. 
            ushort*	nResultLen,				//!< The length of a result data buffer. 
            ushort	wLed					//!< Reader LED display behavior. 
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_BlockFormat(
            uint	hHandle,				//!< The opaque handle value.
            byte	pcb,					//!< PCB_RULE	: bit7 6 5 4 3 2 1 0 
            //!< bit 7   : Fixed 0
            //!< bit 6   : It specifies whether chaining of blocks is used (1 : on)
            //!< bit 5   : DID is not used to identify a specific PICC (0 : on) 
            //!< bit 4   : NAD follows the prologue field (0 : none), DID follows the prologue field (1 : present)
            //!< bit 3   : CID follows the prologue field/NAD/DID (0 : none, 1 : present)
            //!< bit 2 1 : Fixed 00
            //!< bit 0   : Block number
            byte	CidOrNad,				//!< CID OR NAD
            byte*	inf,					//!< A pointer to the Information field. 
            byte	infLen,					//!< The length of the Information field. 
            byte*	pResultBuff,			//!< A pointer to the result data buffer. 
            ushort*	nResultLen,				//!< The length of a result data buffer. 
            ushort	wLed					//!< Reader LED display behavior. 
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_Deselect(
            uint	hHandle,				//!< The opaque handle value.
            byte	CidOrNad,				//!< CID OR NAD
            byte*	pResultBuff,			//!< A pointer to the result data buffer. 
            ushort*	nResultLen,				//!< The length of a result data buffer. 
            ushort	wLed					//!< Reader LED display behavior. 
        );

        [DllImport("SwitchCV.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe uint UCBioAPI_SC_TypeA_ActiveState(
            uint	hHandle,				//!< The opaque handle value.
            byte*	pResultBuff,			//!< A pointer to the result data buffer. 
            ushort*	nResultLen,				//!< The length of a result data buffer. 
            ushort	wLed					//!< Reader LED display behavior. 
        );

        #endregion

        #region Constructor/Destructor
        public SmartCard(UCBioAPI UCBioBSP)
        {
            m_hUCBioBSP = UCBioBSP.m_hUCBioBSP;
            m_nLED = LED_MODE.TOGGLE;
            m_nAuthMode = AUTH_MODE.KEYA;
        }

        ~SmartCard()
        {

        }
        #endregion

        #region Members
        internal uint m_hUCBioBSP;
        internal LED_MODE m_nLED;
        internal AUTH_MODE m_nAuthMode;
        internal byte[] m_Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; // placeholder key
        #endregion

        #region SmartCard Operations
        public enum LED_MODE
        {
            /// <summary>
            /// in case of not toggle
            /// </summary>
            NOT_TOGGLE	,
            /// <summary>
            /// in case of toggle
            /// </summary>
            TOGGLE	,
        };

        public enum AUTH_MODE
        {
            KEYA        = 0x60,
            KEYB        = 0x61
        };
        #endregion

        #region Property
        public void SetLED(LED_MODE nLED)
        {
            m_nLED = nLED;
        }

        public LED_MODE GetLED()
        {
            return m_nLED;
        }

        public void SetAuthMode(AUTH_MODE nAuthMode)
        {
            m_nAuthMode = nAuthMode;
        }

        public AUTH_MODE GetAuthMode()
        {
            return m_nAuthMode;
        }
        #endregion

        #region API Functions
        public uint RFPowerOn()
        {
            return UCBioAPI_SC_RFPowerOn(
                m_hUCBioBSP,
                (ushort)m_nLED
            );
        }

        public uint RFPowerOff()
        {
            return UCBioAPI_SC_RFPowerOff(
                m_hUCBioBSP,
                (ushort)m_nLED
            );
        }

        public uint ReadSerial(
            out byte[] ResultBuff
        )
        {
            return ReadSerial(
                out ResultBuff,
                m_nLED
                );
        }

        public uint ReadBlock(
            byte SectorNum,
            byte BlockNum,
            out byte[] ResultBuff
        )
        {
            return ReadBlock(
                SectorNum,
                BlockNum,
                out ResultBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint WriteBlock(
            byte SectorNum,
            byte BlockNum,
            byte[] DataBuff
        )
        {
            return WriteBlock(
                SectorNum,
                BlockNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
            );
        }

        public uint ReadSector(
            byte SectorNum,
            out byte[] ResultBuff
        )
        {
            return ReadSector(
                SectorNum,
                out ResultBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint WriteSector(
            byte SectorNum,
            byte[] DataBuff
        )
        {
            return WriteSector( 
                SectorNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint ReadSectorFieldContent(
            byte StartSectorNum,
            byte EndSectorNum,
            out byte[] ResultBuff
        )
        {
            return ReadSectorFieldContent(
                StartSectorNum,
                EndSectorNum,
                out ResultBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint WriteSectorFieldContent(
            byte StartSectorNum,
            byte EndSectorNum,
            byte[] DataBuff
            )
        {
            return WriteSectorFieldContent(
                StartSectorNum,
                EndSectorNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint PreValue(
            byte SectorNum,
            byte BlockNum,
            uint Value
        )
        {
            return PreValue(
                SectorNum,
                BlockNum,
                Value,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint PreValue(
            byte SectorNum,
            byte BlockNum,
            uint Value,
            byte[] Key,
            AUTH_MODE nAuthMode,
            LED_MODE nLED
        )
        {
            byte[] DataBuff = new byte[VALUE_SIZE];
            DataBuff[0] = (byte)(Value >> 24);
            DataBuff[1] = (byte)(Value >> 16);
            DataBuff[2] = (byte)(Value >> 8);
            DataBuff[3] = (byte)(Value);

            return PreValue(
                SectorNum,
                BlockNum,
                DataBuff,
                Key,
                nAuthMode,
                nLED
                );
        }

        public uint PreValue(
            byte SectorNum,
            byte BlockNum,
            byte[] DataBuff
        )
        {
            return PreValue(
                SectorNum,
                BlockNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint ReadValue(
            byte SectorNum,
            byte BlockNum,
            out uint Value
        )
        {
            return ReadValue(
                SectorNum,
                BlockNum,
                out Value,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint ReadValue(
            byte SectorNum,
            byte BlockNum,
            out uint Value,
            byte[] Key,
            AUTH_MODE nAuthMode,
            LED_MODE nLED
        )
        {
            uint result = 0;
            Value = 0;
            byte[] ResultBuff = new byte[VALUE_SIZE];

            result = ReadValue(
                SectorNum,
                BlockNum,
                out ResultBuff,
                Key,
                nAuthMode,
                nLED
            );

            if (result == Error.NONE)
            {
                Value = ((uint)ResultBuff[0] << 24) + ((uint)ResultBuff[1] << 16) + ((uint)ResultBuff[2] << 8) + ResultBuff[3];
            }
            return result;
        }

        public uint ReadValue(
            byte SectorNum,
            byte BlockNum,
            out byte[] ResultBuff
        )
        {
            return ReadValue(
                SectorNum,
                BlockNum,
                out ResultBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint IncrementValue(
            byte SectorNum,
            byte BlockNum,
            uint Value
        )
        {
            return IncrementValue(
                SectorNum,
                BlockNum,
                Value,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint IncrementValue(
            byte SectorNum,
            byte BlockNum,
            uint Value,
            byte[] Key,
            AUTH_MODE nAuthMode,
            LED_MODE nLED
        )
        {
            byte[] DataBuff = new byte[VALUE_SIZE];
            DataBuff[0] = (byte)(Value >> 24);
            DataBuff[1] = (byte)(Value >> 16);
            DataBuff[2] = (byte)(Value >> 8);
            DataBuff[3] = (byte)(Value);

            return IncrementValue(
                SectorNum,
                BlockNum,
                DataBuff,
                Key,
                nAuthMode,
                nLED
                );
        }

        public uint IncrementValue(
            byte SectorNum,
            byte BlockNum,
            byte[] DataBuff
        )
        {
            return IncrementValue(
                SectorNum,
                BlockNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint DecrementValue(
            byte SectorNum,
            byte BlockNum,
            uint Value
        )
        {
            return DecrementValue(
                SectorNum,
                BlockNum,
                Value,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint DecrementValue(
            byte SectorNum,
            byte BlockNum,
            uint Value,
            byte[] Key,
            AUTH_MODE nAuthMode,
            LED_MODE nLED
        )
        {
            byte[] DataBuff = new byte[VALUE_SIZE];
            DataBuff[0] = (byte)(Value >> 24);
            DataBuff[1] = (byte)(Value >> 16);
            DataBuff[2] = (byte)(Value >> 8);
            DataBuff[3] = (byte)(Value);

            return DecrementValue(
                SectorNum,
                BlockNum,
                DataBuff,
                Key,
                nAuthMode,
                nLED
                );
        }

        public uint DecrementValue(
            byte SectorNum,
            byte BlockNum,
            byte[] DataBuff
        )
        {
            return DecrementValue(
                SectorNum,
                BlockNum,
                DataBuff,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }
        // WriteSectorTrailer
         public uint WriteSectorTrailer(
            byte SectorNum,
            byte BlockNum,
            byte[] NewAccessBit,
            byte[] NewKeyA,
            byte[] NewKeyB
        )
        {
            return WriteSectorTrailer(
                SectorNum,
                BlockNum,
                NewAccessBit,
                NewKeyA,
                NewKeyB,
                m_Key,
                m_nAuthMode,
                m_nLED
                );
        }

        public uint ReqA(
            out byte[] ResultBuff
        )
        {
            return ReqA(
                out ResultBuff,
                m_nLED
                );
        }

        public uint WupA(
            out byte[] ResultBuff
        )
        {
            return WupA(
                out ResultBuff,
                m_nLED
                );
        }

        public uint HaltA()
        {
            return HaltA(m_nLED);
        }

        public uint HaltA(
            LED_MODE nLED
        )
        {
            return UCBioAPI_SC_HaltA(
                m_hUCBioBSP,
                (byte)nLED
                );
        }

        public uint Select(
            out byte[] ResultBuff
            )
        {
            return Select(
                out ResultBuff,
                m_nLED
                );
        }

        public uint Rats(
            byte fsdi,
            byte cid,
            out byte[] ResultBuff
        )
        {
            return Rats(
                fsdi,
                cid,
                out ResultBuff,
                m_nLED
                );
        }

        public uint PpsRequest(
            byte cid,
            byte pps0,
            byte pps1,
            out byte[] ResultBuff
        )
        {
            return PpsRequest(
                cid,
                pps0,
                pps1,
                out ResultBuff,
                m_nLED
                );
        }

        public uint BlockFormat(
            byte pcb,
            byte CidOrNad,
            byte[] inf,
            out byte[] ResultBuff
        )
        {
            return BlockFormat(
                pcb,
                CidOrNad,
                inf,
                out ResultBuff,
                m_nLED
                );
        }

        public uint Deselect(
            byte CidOrNad,
            out byte[] ResultBuff
        )
        {
            return Deselect(
                CidOrNad,
                out ResultBuff,
                m_nLED
                );
        }

        public uint TypeA_ActiveState(
            out byte[] ResultBuff
        )
        {
            return TypeA_ActiveState(
                out ResultBuff,
                m_nLED
                );
        }
        #endregion
    }
    }
}
