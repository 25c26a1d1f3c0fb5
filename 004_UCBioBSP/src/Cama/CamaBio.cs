/*
 * Wraps the ASO15_DEF native fingerprint calls so callers can start and stop the sensor, capture
 * templates with images, merge three captures into one enrollment template, compare templates and
 * remove enrolled ones. Captured templates are referred to by numeric ids. Ids 0 to 99 index a
 * circular buffer whose write position wraps, and id 100 names a single temporary slot that every
 * capture overwrites. Enrollment runs capturaTemplate three times into that temporary slot and
 * reads each result back with getTemplatesData. CriarTemplateParaRegistro then merges them and
 * stores the result in the circular buffer. The started flag and the byte arrays used for matching
 * are static, so every instance and every call shares them.
 */
using System;
using UCBioBSP.Virdi;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UCBioBSP.Cama
{
    public class CamaBio
    {
        /// <summary>
        /// Static scratch buffers that setIdsTemplates replaces through its out arguments on each
        /// comparison, shared by all instances.
        /// </summary>
        public static byte[] temp1b = new byte[498];
        public static byte[] temp2b = new byte[498];
        
        //variáveis da Camada Biométrica
        public const int TAM_BUFER_CIRCULA_AND_ID_TEMP = 100;
        /// <summary>
        /// Static, so Iniciar, fechar and verificaSeIniciada on any instance all read and write the
        /// same flag.
        /// </summary>
        static bool iniciada = false;

        /// <summary>
        /// Static scratch buffers that ComparaTemplates fills before each match; concurrent
        /// comparisons on any instance write into the same arrays.
        /// </summary>
        public static byte[] temp1 = new byte[498];
        public static byte[] temp2 = new byte[498];

        /// <summary>
        /// Returns the same constant on every call without consulting the sensor or the started
        /// flag.
        /// </summary>
        public uint getHandle()
        {
            return 67;
        }

        public Boolean Iniciada
        {
          get { return CamaBio.iniciada; }
          set { CamaBio.iniciada = value; }
        }
        /// <summary>
        /// Reports whether the library is still up by probing it with SFEP_Initialize. If the flag
        /// is already false it returns false without touching the library. A probe result of -8 is
        /// taken as still running. A result of 0 means the probe itself started the library, so it
        /// is uninitialized again before reporting false. Any other result also clears the flag.
        /// </summary>
        public bool verificaSeIniciada()
        {           
            int iRetorno = 0;        

            if (!iniciada) return false;

            iRetorno = ASO15_DEF.SFEP_Initialize();

            if (iRetorno == -8)
            {
                return true;
            }
                            
            if (iRetorno == 0) ASO15_DEF.SFEP_Uninitialize();

            iniciada = false;

            return false;
        }

        //modificar os IDsTemplates internamente
        public bool setIdsTemplates(ref uint[] idsTemplates, int numeroDedo, uint idTemplate)
        {

            // Passed to SFEP_Match2Template as its third argument, the same value ComparaTemplates
            // uses.
            Byte nivel = 3;
            // Assumes idsTemplates has at least 10 slots. Every filled slot, including the one at
            // numeroDedo, is compared against the new template. A score of 0, which
            // ComparaTemplates treats as a match, rejects the assignment and leaves the array
            // unchanged.
            for (int i = 0; i < 10; i++)
            {                               
                if (idsTemplates[i] != VALOR_INVALIDO)
                {                   
                    Int32 quanttemp;                  
                    getTemplatesData(idTemplate, out CamaBio.temp1b, out quanttemp, true);
                    getTemplatesData(idsTemplates[i], out CamaBio.temp2b, out quanttemp, true);                   
                    Int32 vnMatchScore = ASO15_DEF.SFEP_Match2Template(ref CamaBio.temp1b[0], ref CamaBio.temp2b[0], nivel);
                    if (vnMatchScore == 0) return false;
                }
            }
            idsTemplates[numeroDedo] = idTemplate;
            return true;
        }

        //O padrão do representante é o máximo poder ser 10, 
        //mas vamos blindar pois esta função é chamada internam
        public void DeleteIdsTemplates(uint[] idsTemplates, int numeroDedo)
        {
            // Marks the finger slot as empty with the sentinel. There is no bounds check, so
            // numeroDedo must lie within the array.
            idsTemplates[numeroDedo] = VALOR_INVALIDO;
            
        }

        public int CountIdsTemplates(uint[] idsTemplates)
        {
            // A null array counts as 1 rather than 0, and getTemplatesData sizes its output from
            // this count.
            if (idsTemplates == null) return 1;

            int quant = 0;
            // Only the first 10 slots are counted. Any value other than VALOR_INVALIDO counts,
            // even one that no longer points at a filled buffer slot.
            for (int i = 0; i < 10; i++)
            {
                if (idsTemplates[i] != VALOR_INVALIDO) quant++;
            }
            return quant;
        }


        public bool HaTempIdsTemplates(uint[] idsTemplates, int numeroDedo)
        {
            return(idsTemplates[numeroDedo]!=VALOR_INVALIDO);            
        }

        public UInt32 Iniciar()
        {
            int iRetorno = 0;

            try
            {
                // The library database is placed in the user's temp folder. SFEP_RemoveAll below
                // then empties it on every successful start, so enrolled templates do not survive
                // a restart.
                ASO15_DEF.SFEP_SetDatabasePath(System.IO.Path.GetTempPath());
                iRetorno = ASO15_DEF.SFEP_Initialize();

                // Any nonzero result is reported as a connection error and leaves the flag false.
                if (iRetorno != 0)
                {
                    iniciada = false;
                    return (UInt32)CodigosErro.ASO01_ERRO_CONEXAO;
                }

                ASO15_DEF.SFEP_RemoveAll();

                iniciada = true;
                return (UInt32)CodigosErro.ASO01_OK;
            }
            catch
            {
                return (UInt32)CodigosErro.ASO01_ERRO_DLL;
            }
        }

        public UInt32 fechar(uint handle)
        {
            int iRetorno = 0;
            // The flag is cleared before the native call, so the instance counts as stopped even
            // if SFEP_Uninitialize fails or throws. An exception is swallowed and OK is returned.
            iniciada = false;
            try
            {
                iRetorno = ASO15_DEF.SFEP_Uninitialize();

                if (iRetorno != 0)
                {
                    return (UInt32)CodigosErro.ASO01_ERRO_DLL;
                }
            }
            catch 
            {
            }
            return (UInt32)CodigosErro.ASO01_OK;
        }

        public VirdiDefinicoes.ucbioapi_version getVersao()
        {

            VirdiDefinicoes.ucbioapi_version vVersionResult;

            // Reads the four parts of the file version of the native library beside this assembly
            // (or, where that file is absent, of this assembly). For example, 4.1.0.2 gives
            // Major1=4, Major2=1, Minor1=0 and Minor2=2.
            string caminhoDll = Path.Combine(Path.GetDirectoryName(typeof(CamaBio).Assembly.Location), "SPL_ASO15.dll");
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(File.Exists(caminhoDll) ? caminhoDll : typeof(CamaBio).Assembly.Location);

            vVersionResult.Major1 = (ushort)fvi.FileMajorPart;
            vVersionResult.Major2 = (ushort)fvi.FileMinorPart;
            vVersionResult.Minor1 = (ushort)fvi.FileBuildPart;
            vVersionResult.Minor2 = (ushort)fvi.FilePrivatePart;

            return vVersionResult;

        }

        public VirdiDefinicoes.Type.DEVICE_INFO_0 getDeviceInfo()
        {
            byte brightness = 0;

            VirdiDefinicoes.Type.DEVICE_INFO_0 vinfo = new VirdiDefinicoes.Type.DEVICE_INFO_0();
            vinfo.StructureType = 0;
            // Width and height are fixed values rather than values read from the device.
            vinfo.ImageWidth = 390;
            vinfo.ImageHeight = 350;
            // When SFEP_GetBrightness succeeds (returns 0) the reported brightness is the byte the
            // call filled in. Any other return reports 0.
            vinfo.Brightness = (uint)(ASO15_DEF.SFEP_GetBrightness(ref brightness) == 0 ? brightness : 0);
            vinfo.Contrast = 0;
            vinfo.Gain = 0;

            return vinfo;
        }

        public UInt32 getQuantDigitaisBD()
        {
            return Convert.ToUInt32(ASO15_DEF.SFEP_GetEnrollCount());
        }

        /// <summary>
        /// Copies the given rectangle of source onto a new bitmap of the rectangle's size, drawn at
        /// the origin.
        /// </summary>
        private Bitmap CropImage(Bitmap source, Rectangle section)
        {
            var bitmap = new Bitmap(section.Width, section.Height);
            using (var g = Graphics.FromImage(bitmap))
                g.DrawImage(source, 0, 0, section, GraphicsUnit.Pixel);
            return bitmap;
        }

        /// <summary>
        /// Finds the first pixel in row 5, scanning left to right, whose brightness exceeds 0.5. It
        /// then crops a 400x390 region that starts 5 pixels to its left and 5 pixels down. For
        /// example, a first bright pixel at x=37 crops from (32,5). On any exception it returns
        /// false and the bitmap is left as it was.
        /// </summary>
        private bool ajustaImagem(ref Bitmap bitmap)
        {
            try
            {
                int x = 0;

                for (int j = 0; j < bitmap.Width; j++)
                {
                    if (bitmap.GetPixel(j, 5).GetBrightness() > 0.5)
                    {
                        x = j;
                        break;
                    }
                }

                Bitmap original = bitmap;
                bitmap = CropImage(bitmap, new Rectangle(x - 5, 5, 400, 390));
                original.Dispose();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the image pixel by pixel, keeping red and green, forcing blue to 254 and alpha
        /// to 0. On any exception it returns false and the image is left as it was.
        /// </summary>
        private bool mudarCor(ref Image imagem)
        {
            try
            {
                Bitmap newbitmap = new Bitmap(imagem);

                for (int y = 0; y < newbitmap.Height; y++)
                {
                    for (int x = 0; x < newbitmap.Width; x++)
                    {
                        Color color = newbitmap.GetPixel(x, y);
                        newbitmap.SetPixel(x, y, Color.FromArgb(0, color.R, color.G, 254));
                    }
                }

                imagem = newbitmap;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Next slot, from 0 to 99, that addTemplateBuffer will write. It wraps to 0, so the 101st
        /// stored template overwrites slot 0.
        /// </summary>
        public UInt32 posicaoTemplate = 0; //posição onde irá ser salvo o proximo template
        /// <summary>
        /// Indexed directly by template ids 0 to 99. Id 100 never reaches this array because it
        /// refers to templateTemporario.
        /// </summary>
        Templates[] bufferDigital = new Templates[TAM_BUFER_CIRCULA_AND_ID_TEMP]; //buffer circular de digitais capturadas
        Templates templateTemporario = new Templates(); //template temporário para digitais que ainda não serão cadastradas
        /// <summary>
        /// Path.GetTempFileName creates the file when the instance is built. Every capture saves
        /// its BMP to this same path before reading it back.
        /// </summary>
        string nomeArquivoTemporario = Path.GetTempFileName();

        public bool ImportarTemplateBuffer(byte[] template, out uint posicaoTemp)
        {
            // Imported templates carry no image and take the next circular slot, which is returned
            // through posicaoTemp. It always reports success.
            addTemplateBuffer(template, null, out posicaoTemp);
            return true;
        }

        private bool addTemplateBuffer(byte[] template, Bitmap imagem, out uint posicaoTemp)
        {           
            // Writes at the current position and then advances it. For example, a write at 99
            // returns id 99 and moves the position to 0. numDedo is reset to -1 and idsPessoa to
            // null until setTemplateBuffer assigns a finger; a reused slot keeps nothing of its
            // previous template, not even its image.
            bufferDigital[posicaoTemplate].Template = template;
            bufferDigital[posicaoTemplate].Imagem = imagem;
            bufferDigital[posicaoTemplate].numDedo = -1;
            bufferDigital[posicaoTemplate].idsPessoa = null;
            posicaoTemp = posicaoTemplate;
            posicaoTemplate++;
            if (posicaoTemplate >= CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP)
                posicaoTemplate = 0;
            return true;
        }

        public bool setTemplateBuffer(uint idTemplate, int numDedo, uint[] idsPessoa)
        {
            try
            {
                // An id of 100 or more makes the array index throw, and the catch turns that into
                // a false return. idsPessoa holds buffer ids per finger, which getTemplatesData
                // later follows.
                bufferDigital[idTemplate].numDedo = numDedo;
                bufferDigital[idTemplate].idsPessoa = idsPessoa;
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool addTemplateTemporario(byte[] template, Bitmap imagem, out uint posicaoTemp)
        {
            templateTemporario.Template = template;
            templateTemporario.Imagem = imagem;
            // The temporary slot is always reported as id 100, one past the last circular index.
            posicaoTemp = (TAM_BUFER_CIRCULA_AND_ID_TEMP); //ultima posição (template temporário para capturas)
            return true;
        }

        /// <summary>
        /// Equal to int.MaxValue. It marks empty finger slots and ids that were never produced.
        /// </summary>
        public const uint VALOR_INVALIDO = 2147483647;

        public UInt32 capturaTemplateRegistro(int timeOut, IntPtr handle, out UInt32 phCapturedFIR)
        {
            phCapturedFIR = VALOR_INVALIDO;
            uint posicaoTemp = 0;
            byte[] templateTemp = new byte[498];
            // Holds three 498-byte templates back to back, at offsets 0, 498 and 996.
            byte[] templates3x = new byte[498 * 3];
            uint retorno;
            int qualidade = 0;

            for (int i = 0; i < 3; i++)
            {
                // Each capture overwrites the temporary slot, so its template must be copied out
                // before the next pass.
                retorno = capturaTemplate(timeOut, handle, out posicaoTemp, out qualidade);
                if (retorno != 0)
                {
                    return retorno;
                }
                int templatesArrQuant;
                // With templateUnico false the array is 499 bytes: a zero at index 0 followed by
                // the template. Copying from index 1 strips that leading byte.
                getTemplatesData(posicaoTemp, out templateTemp, out templatesArrQuant, false);
                Array.Copy(templateTemp, 1, templates3x, 498 * i, 498);
            }

            // posicaoTemp still holds 100 here, so the image of the third capture is the one kept
            // with the merged template.
            retorno = CriarTemplateParaRegistro(templates3x, getImagem(posicaoTemp), out posicaoTemp, out qualidade);

            if (retorno != 0)
            {
                return retorno;
            }

            phCapturedFIR = posicaoTemp;

            return (uint)CodigosErro.ASO01_OK;
        }

        public UInt32 capturaTemplate(int timeOut, IntPtr handle, out UInt32 phCapturedFIR, out int qualidade)
        {
            phCapturedFIR = 0;
            qualidade = 0;
            byte[] template = new byte[498];

            // Zero or a negative value falls back to 10000. The same value is both passed to the
            // native call and compared against elapsed milliseconds multiplied by 1000.
            if (timeOut <= 0)
                timeOut = 10000;

            if (handle != IntPtr.Zero)
            { MetodosExportados.escrevenoLOG("antes SFEP_SetConfig"); ASO15_DEF.SFEP_SetConfig(handle); }
            else
            { MetodosExportados.escrevenoLOG("antes SFEP_SetConfig IntPtr.Zero"); ASO15_DEF.SFEP_SetConfig(IntPtr.Zero); }

            int retorno;
            System.Diagnostics.Stopwatch vsw = new System.Diagnostics.Stopwatch();
            vsw.Start();
            int tentativasQualidade = 0;
            MetodosExportados.escrevenoLOG("antes SFEP_CaptureFingerImage");
            // This first call, with the full timeout, prompts for a finger. Its result is not
            // checked. The finger test below decides what happens next.
            ASO15_DEF.SFEP_CaptureFingerImage(Convert.ToUInt32(timeOut)); //peça pra por o dedo
            do
            {
                // If no finger is on the sensor at this point (not yet placed, or lifted before a
                // quality retry), one capture waits for it for the time that remains.
                if (haDedoLeitor())
                {
                    int vtentCapture = 0;
                    do
                    {
                        MetodosExportados.escrevenoLOG("antes SFEP_CaptureFingerImage2");
                        // Retries a one-unit capture while it returns -10, or -22 within the retry
                        // limit, and while time remains. There is a 50 ms pause after each nonzero
                        // result.
                        retorno = ASO15_DEF.SFEP_CaptureFingerImage(1);
                        if (retorno != 0) Thread.Sleep(50);
                        // This counter rises once per capture attempt, including retries, and the
                        // outer quality loop stops once it passes 3.
                        tentativasQualidade++;
                        vtentCapture++;
                    } while ((retorno == -22 && vtentCapture <= 4 || retorno == -10) && (vsw.ElapsedMilliseconds < timeOut * 1000 || timeOut == 0));  // tentar até o timeout
                }

                else
                {
                    retorno = ASO15_DEF.SFEP_CaptureFingerImage(Convert.ToUInt32(Math.Max(1, timeOut - vsw.ElapsedMilliseconds / 1000)));
                    tentativasQualidade++;
                }

                // Maps native capture results to this layer's codes: -10 means the sensor is not
                // connected, -21 means the timeout expired, and any other nonzero result is a read
                // error.
                if (retorno == -10)
                {

                    return (uint)CodigosErro.ASO01_ERRO_SENSOR_NAO_CONECTADO;
                }

                if (retorno == -21)
                {

                    return (uint)CodigosErro.ASO01_TIMEOUT_ESGOTADO;
                }

                if (retorno != 0)
                {

                    return (uint)CodigosErro.ASO01_ERRO_LEITURA_BIO;
                }

                // Saves the current image to the shared temp file at 600x400, where it is loaded
                // again after the loop.
                MetodosExportados.escrevenoLOG("antes SFEP_CurrentSaveBMP"); ASO15_DEF.SFEP_CurrentSaveBMP(nomeArquivoTemporario, 600, 400); // utiliza parâmetros de Width e Height para tratar a imagem

                MetodosExportados.escrevenoLOG("antes SFEP_CreateTemplate");
                retorno = ASO15_DEF.SFEP_CreateTemplate(ref template[0]);

                // Maps template creation results: -11 becomes a library error, -1 becomes invalid
                // data, and any other nonzero result becomes a read error.
                if (retorno == -11)
                {

                    return (uint)CodigosErro.ASO01_ERRO_DLL; //imagem
                }

                if (retorno == -1)
                {

                    return (uint)CodigosErro.ASO01_DADOS_INVALIDOS;//param
                }

                if (retorno != 0)
                {

                    return (uint)CodigosErro.ASO01_ERRO_LEITURA_BIO;
                }

                qualidade = calculaQualidade(template);
            } while (qualidade < MetodosExportados.gMinQualidadeBioCad && tentativasQualidade <= 3);

            vsw.Stop();

            // The bitmap is copied and the file-backed one disposed, so GDI+ releases its lock on
            // the temp file before the next capture overwrites it.
            Bitmap imagem; using (Bitmap imgtemp = new Bitmap(nomeArquivoTemporario)) { imagem = new Bitmap(imgtemp); };

            // The crop result is ignored. If it fails, the uncropped image is stored.
            ajustaImagem(ref imagem);

            MetodosExportados.escrevenoLOG("antes addTemplateTemporario");
            addTemplateTemporario(template, imagem, out phCapturedFIR);

            return (uint)CodigosErro.ASO01_OK;
        }

        /// <summary>
        /// Templates3x must hold three 498-byte templates back to back. The merged template must
        /// reach gMinQualidadeBioCad, or a library error is returned and nothing is stored. On
        /// success the merged template takes the next circular slot and its id is returned.
        /// </summary>
        public UInt32 CriarTemplateParaRegistro(byte[] Templates3x, Bitmap Imagem, out UInt32 idTemplateCombinados, out int qualidade)
        {
            byte[] retorno = new byte[498];
            int resultado = 0;
            qualidade = 0;
            idTemplateCombinados = VALOR_INVALIDO;

            resultado = ASO15_DEF.SFEP_GetTemplateForRegister(ref Templates3x[0], ref retorno[0]);

            if (resultado != 0)
            {

                return (uint)CodigosErro.ASO01_ERRO_DLL;
            }

            qualidade = calculaQualidade(retorno);
            if (qualidade < MetodosExportados.gMinQualidadeBioCad)
            {

                return (uint)CodigosErro.ASO01_ERRO_DLL;
            }

            addTemplateBuffer(retorno, Imagem, out idTemplateCombinados);

            return (uint)CodigosErro.ASO01_OK;
        }

        public void removerUsuarios(uint userId)
        {
            // Removes finger ids 1 to 10 for the user and ignores each result, so fingers that
            // were never enrolled do not stop the loop.
            for (byte fingerId = 1; fingerId <= 10; fingerId++)
            {
                ASO15_DEF.SFEP_RemoveTemplate(userId, fingerId);
            }
        }

        /// <summary>
        /// Copies a template out by id: 0 to 99 read the circular buffer, 100 reads the temporary
        /// slot, and anything higher returns invalid data. When templateUnico is false the output
        /// gains a leading byte. When the slot also has idsPessoa, the output becomes one 499-byte
        /// record per enrolled finger instead.
        /// </summary>
        public UInt32 getTemplatesData(UInt32 phCapturedFIR, out byte[] template, out int quant, bool templateUnico = true)
        {
            quant = 1;
            template = new byte[templateUnico ? 498 : 498 + 1];
            template[0] = 0;
            if (phCapturedFIR < CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP)
            {
                if (bufferDigital[phCapturedFIR].idsPessoa != null && (!templateUnico))
                {
                    uint[] idsPessoa = bufferDigital[phCapturedFIR].idsPessoa;
                    quant = CountIdsTemplates(idsPessoa);
                    // Each record is [finger index][498 template bytes]. For example, fingers in
                    // slots 1 and 6 give 998 bytes: byte 0 is 1, byte 499 is 6, and each is
                    // followed by the template stored at that finger's buffer id.
                    Array.Resize<byte>(ref template, 499 * quant);

                    for (int i = 0, j = 0; i < 10; i++)
                    {
                        if (idsPessoa[i] != VALOR_INVALIDO)
                        {
                            template[(j * 499)] = Convert.ToByte(i);
                            Array.Copy(bufferDigital[idsPessoa[i]].Template, 0, template, (j * 499) + 1, 498);
                            j++;
                        }
                    }
                }
                else
                {
                    // Places the template in the last 498 bytes. That is offset 0 for a 498-byte
                    // array and offset 1 for a 499-byte array, leaving the zero prefix in front. An
                    // empty slot is invalid data.
                    if (bufferDigital[phCapturedFIR].Template == null) return (uint)CodigosErro.ASO01_DADOS_INVALIDOS;
                    Array.Copy(bufferDigital[phCapturedFIR].Template, 0, template, template.Length - 498, 498);
                }
            }
            else if (phCapturedFIR == CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP) //template temporário para captura
            {
                if (templateTemporario.Template == null) return (uint)CodigosErro.ASO01_DADOS_INVALIDOS;
                Array.Copy(templateTemporario.Template, 0, template, template.Length - 498, 498);
            }
            else
            {
                return (uint)CodigosErro.ASO01_DADOS_INVALIDOS;//1
            }
            return (uint)CodigosErro.ASO01_OK;
        }

        public Bitmap getImagem(UInt32 phCapturedFIR)
        {
            if (phCapturedFIR < CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP)
            {
                return bufferDigital[phCapturedFIR].Imagem;
            }
            else if (phCapturedFIR == CamaBio.TAM_BUFER_CIRCULA_AND_ID_TEMP) //template temporário para captura
            {
                return templateTemporario.Imagem;
            }
            else
            {
                // An id out of range returns a new blank 600x400 bitmap rather than null.
                return new Bitmap(600, 400);
            }
        }

        /// <summary>
        /// Loads each input into the static temp1 and temp2 by its form. A HANDLE form is a buffer
        /// id read through getTemplatesData. A FULLFIR form is a marshalled FIR whose data is
        /// copied. A TEXTENCODE form is a Base64 string (UTF-16 or ANSI by IsWideChar) that is decoded. For FULLFIR and
        /// TEXTENCODE the first byte is skipped and the next 498 are taken as the template.
        /// </summary>
        internal unsafe UInt32 ComparaTemplates(VirdiDefinicoes._UCBioAPI_INPUT_FIR* FIR1, VirdiDefinicoes._UCBioAPI_INPUT_FIR* FIR2, out Boolean compativeis)
        {
            compativeis = false;

            int quant = 0;
            uint retorno = 0;

            if ((VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR1->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.HANDLE) retorno = getTemplatesData(*FIR1->InputFIR.FIRinBSP, out temp1, out quant);
            else if ((VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR1->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.FULLFIR)
            {
                IntPtr pData = (IntPtr)FIR1->InputFIR.FIR;
                VirdiDefinicoes._UCBioAPI_FIR mfir = (VirdiDefinicoes._UCBioAPI_FIR)System.Runtime.InteropServices.Marshal.PtrToStructure(pData, typeof(VirdiDefinicoes._UCBioAPI_FIR));
                byte[] dados = new byte[(Int32)mfir.Header.DataLength];
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)mfir.Data, dados, 0, System.Convert.ToInt32(mfir.Header.DataLength));
                Array.Resize(ref temp1, 498);
                Array.Copy(dados, 1, temp1, 0, 498);
            }

            else if ((VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR1->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.TEXTENCODE)
            {
                IntPtr pDataTextEncode = (IntPtr)FIR1->InputFIR.FIR;
                VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE base64encode = (VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE)System.Runtime.InteropServices.Marshal.PtrToStructure(pDataTextEncode, typeof(VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE));

                string _base64String = "";


                _base64String = base64encode.IsWideChar != 0 ? System.Runtime.InteropServices.Marshal.PtrToStringUni((IntPtr)base64encode.TextFIR) : System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)base64encode.TextFIR);

                if (_base64String.Length > 0)
                {
                    byte[] data = Convert.FromBase64String(_base64String);
                    Array.Resize(ref temp1, 498);
                    Array.Copy(data, 1, temp1, 0, 498);
                }
                else retorno = (uint)CodigosErro.ASO01_DADOS_INVALIDOS;
            }
            else retorno = (uint)CodigosErro.ASO01_DADOS_INVALIDOS;

            if (retorno == 0 && (VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR2->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.HANDLE) retorno = getTemplatesData(*FIR2->InputFIR.FIRinBSP, out temp2, out quant);
            else if ((VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR2->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.FULLFIR)
            {
                IntPtr pData = (IntPtr)FIR2->InputFIR.FIR;
                VirdiDefinicoes._UCBioAPI_FIR mfir = (VirdiDefinicoes._UCBioAPI_FIR)System.Runtime.InteropServices.Marshal.PtrToStructure(pData, typeof(VirdiDefinicoes._UCBioAPI_FIR));
                byte[] dados = new byte[(Int32)mfir.Header.DataLength];
                System.Runtime.InteropServices.Marshal.Copy((IntPtr)mfir.Data, dados, 0, System.Convert.ToInt32(mfir.Header.DataLength));
                Array.Resize(ref temp2, 498);
                Array.Copy(dados, 1, temp2, 0, 498);
            }

            else if ((VirdiDefinicoes.Type.INPUT_FIR_FORM)FIR2->Form == VirdiDefinicoes.Type.INPUT_FIR_FORM.TEXTENCODE)
            {
                IntPtr pDataTextEncode = (IntPtr)FIR2->InputFIR.FIR;
                VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE base64encode = (VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE)System.Runtime.InteropServices.Marshal.PtrToStructure(pDataTextEncode, typeof(VirdiDefinicoes._UCBioAPI_FIR_TEXTENCODE));

                string _base64String = "";

                _base64String = base64encode.IsWideChar != 0 ? System.Runtime.InteropServices.Marshal.PtrToStringUni((IntPtr)base64encode.TextFIR) : System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)base64encode.TextFIR);

                if (_base64String.Length > 0)
                {
                    byte[] data = Convert.FromBase64String(_base64String);
                    Array.Resize(ref temp2, 498);
                    Array.Copy(data, 1, temp2, 0, 498);
                }
                else retorno = (uint)CodigosErro.ASO01_DADOS_INVALIDOS;
            }
            else if (retorno == 0) retorno = (uint)CodigosErro.ASO01_DADOS_INVALIDOS;

            // A match score of 0 counts as compatible. A handle to an empty slot, an empty text or
            // another form returns invalid data without matching.
            if (retorno != 0) return retorno;
            Byte nivel = 3;
            Thread.Sleep(50);
            Int32 vnMatchScore = ASO15_DEF.SFEP_Match2Template(ref temp1[0], ref temp2[0], nivel);

            compativeis = vnMatchScore == 0;

            return 0;

        }

        public UInt32 RemoverTemplate(uint userId, Byte fingerId)
        {
            Int32 retorno = ASO15_DEF.SFEP_RemoveTemplate(userId, fingerId);

            // Any nonzero native result is reported as a single "could not remove template" code.
            if (retorno != 0) return (UInt32)CodigosErro.ASO01_ERRO_NAO_FOI_POSSIVEL_REMOVER_TEMPLATE;//1032 digital nao cadastrada

            return (UInt32)CodigosErro.ASO01_OK;
        }

        /// <summary>
        /// Rates a template as the percentage of nonzero bytes. The count scans indices 1 to
        /// Length-3, but the divisor is Length-2. For a 498-byte array with 100 zero bytes, the
        /// result is (496-100)*100/496 = 79. An all-zero array gives 100/496 = 0.
        /// </summary>
        public int calculaQualidade(byte[] templates)
        {
            int quant0 = 0;
            int tam = (templates.Length - 2);
            for (int i = 1; i < tam; i++)
            {
                if (templates[i] == 0) quant0++;
            }
            int percentualTOQD = (((tam - quant0) * 100) / tam); //tam-quant0 até pode encontrar zero indevido
            return percentualTOQD;
        }

        public UInt32 clearBufferTemplates()
        {
            // Empties all 100 circular slots and restarts writing at slot 0. The temporary slot
            // and the library database are left as they were.
            Array.Clear(bufferDigital, 0, bufferDigital.Length);
            posicaoTemplate = 0;
            return (uint)CodigosErro.ASO01_OK;
        }

        public bool haDedoLeitor()
        {
            return ASO15_DEF.SFEP_IsFingerPress();
        }

        public UInt32 Enroll(out UInt32 idHfir)
        {
            // Passes this instance to the enrollment form. ShowDialog blocks the caller until the
            // form closes; the enrolled id is handed back only when the form saved some finger.
            UCBioBSP.Telas.Cadastro cad = new UCBioBSP.Telas.Cadastro(this);
            cad.ShowDialog();
            idHfir = cad.idHfir;
            return (uint)(cad.DialogResult == System.Windows.Forms.DialogResult.OK && CountIdsTemplates(cad.idsTemplates) > 0 ? CodigosErro.ASO01_OK : CodigosErro.ASO01_CANCELADO);
        }



        /// <summary>
        /// Appends one timestamped line to Log0.txt in the current working directory and creates
        /// the file first if it is missing. The path is rebuilt from the current directory on each
        /// call.
        /// </summary>
        private static void escreve(string texto)
        {
            if (!File.Exists(Directory.GetCurrentDirectory() + "\\Log0.txt"))
                File.Create(Directory.GetCurrentDirectory() + "\\Log0.txt").Dispose();

            StreamWriter sw = File.AppendText(Directory.GetCurrentDirectory() + "\\Log0.txt");

            texto = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff --- ") + texto;

            sw.WriteLine(texto);
            sw.Close();
        }
    }
}
