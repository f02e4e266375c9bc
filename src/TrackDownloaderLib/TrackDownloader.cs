/*
 * Works out, for one track of a media file, where each chunk of its audio lies and how many bytes
 * it holds. Open drives the chain configThreadModel, configThreads and calcNewPositions, and
 * returns false if any step fails. configThreadModel parses the sample tables with a new
 * AudioTableParser. configThreads then turns those tables into per-chunk sizes, a total size, and
 * start/end positions for the chunks packed back to back. The properties expose the chunk offsets,
 * chunk sizes, sample sizes and total size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrackDownloaderLib
{
    public class TrackDownloader
    {
        private string videoUrl;

        private int[] fileStartPos;

        //число табличек
        private int chunkCount;
     

        
        //количество семплов в треке
        private int sampleCount;
        
        
        /// <summary>
        /// Always replaced by the constructor's argument; the parser matches it against tkhd track
        /// IDs.
        /// </summary>
        private uint trackID = 2;

        //заполняемые после вызова calcNewPositions
        List<int> newStartPos ; // первая чанка сэмпла после слияния
        /// <summary>
        /// Together with newStartPos above, bounds chunk i after packing. The start is the sum of
        /// all earlier chunk sizes, and the final value is the start plus the chunk's own size, so
        /// it is one past the chunk's last byte.
        /// </summary>
        List<int> newFinalPos ; // последняя чанка сэмпла после слиания

        // вспомогательная  переменная содержащая размер аудиотрека
        private int totalAudioSize;

        //вспомогательная переменная размер видеофайла
        private int fullFileSize;

        /// <summary>
        /// Kept so calcTotalAudioSize can refuse to run before a parser exists.
        /// </summary>
        private AudioTableParser parser; //парсер


        /// <summary>
        /// chunkOffsetArr, samlesToChunkArr and sampleSizesArr are the parser's own field lists,
        /// not copies; chunkSizeArr is a new list built by the parser.
        /// </summary>
        private List<int> chunkSizeArr;
        private List<int> chunkOffsetArr;
        private List<int> sampleSizesArr;
        private List<int> samlesToChunkArr;

        //Конструкторы
        public TrackDownloader(AlvaLin.QualityInfo vLinkInfo, uint trackID)
        {          
            // Only the URL is kept from vLinkInfo, and nothing is fetched until Open.
            this.videoUrl = vLinkInfo.m_url;
            this.trackID = trackID;
        }

        // функция вычисляет новые позиции для фонового скачивания
        private State.ErrorCode calcNewPositions()
        {
            // Example: chunk sizes [220,90] give newStartPos [0,220] and newFinalPos [220,310].
            // The positions do not use the original offsets in chunkOffsetArr.
            if(chunkSizeArr == null || chunkSizeArr.Count <= 0)
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                newStartPos = new List<int>();
                newFinalPos = new List<int>();
            
                int val = 0;
                for(int i = 0; i < chunkSizeArr.Count; i++)
                {
                    newStartPos.Add(val);
                    newFinalPos.Add(val + chunkSizeArr[i]);
                    val += chunkSizeArr[i];
                }

                return State.ErrorCode.ALL_RIGTH;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_CALC_NEW_POSITIONS;
            }
        }
        
        //Конфигурирование с выбором метода с учетом типа треадов
        private State.ErrorCode configThreadModel()
        {
            //проверки
            if(videoUrl == null || videoUrl.Length <= 0)
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                State.ErrorCode code = State.ErrorCode.ALL_RIGTH;
                // A new parser is made on each call, so each configuration fetches and parses the
                // first 512 KiB again.
                parser = new AudioTableParser(videoUrl, trackID);			

                if( (code = parser.parseAudioTable()) != State.ErrorCode.ALL_RIGTH )
                {
                    return code;
                }

                if(configThreads(parser) != 0)
                {
                    return State.ErrorCode.CAN_NOT_CONFIG_THREADS;
                }

                return State.ErrorCode.ALL_RIGTH;
            }
            catch
            {
                return State.ErrorCode.CAN_NOT_CONFIG_THREADS;
            }            
        }


        /// <summary>
        /// Takes the tables from an already parsed parser in a fixed order and returns 1 at the
        /// first missing or empty one. It returns 0 only when every step, including
        /// calcNewPositions, succeeds. The sample-count list must be fetched before
        /// calcChunkSizeArray, which reads it.
        /// </summary>
        private int configThreads(AudioTableParser parser)
        {
            //проверки
            if(parser == null)
            {
                return 1;
            }

            try
            {
                chunkCount = parser.getChunkCount();
          
                if(chunkCount <= 0)
                {
                    return 1;
                }
                
                fileStartPos = new int[chunkCount];

                chunkOffsetArr = parser.getChunkOffsetArray();
                if(chunkOffsetArr == null || chunkOffsetArr.Count <= 0)
                {
                    return 1;					
                }


                samlesToChunkArr = parser.getSampleCountInOneChunkArray();
                if(samlesToChunkArr == null || samlesToChunkArr.Count <= 0)
                {
                    return 1;
                }

                chunkSizeArr = parser.calcChunkSizeArray();
                if(chunkSizeArr == null || chunkSizeArr.Count <= 0)
                {
                    return 1;
                }
         
                sampleSizesArr = parser.getSampleSizeArray();
                if(sampleSizesArr == null || sampleSizesArr.Count <= 0)
                {
                    return 1;
                }

                //делаем подсчет количества байт для скачивания
                if(calcTotalAudioSize(ref totalAudioSize) != 0)
                {
                    return 1;
                }

                // The size list comes out longer than the offset list when an stsc first-chunk
                // number is beyond the stco count. Example: keys [1,10] with 4 offsets give 9
                // sizes, which is rejected here.
                if(chunkOffsetArr.Count != chunkSizeArr.Count)
                {
                    return 1;
                }

                sampleCount = parser.getSampleCount();
                
                if(sampleCount <= 0)
                {
                    return 1;
                }

                //если все нормально продолжаем работу
                if(calcNewPositions() != State.ErrorCode.ALL_RIGTH)
                {
                    return 1;
                }
	
                return 0;			

            }	catch
                {
                    return 1;
                }
        }

        //точное подсчитывание размера трека при помощи chunkSize
        //в результат идет только size аудиотрека.			
        //для получения размера также нужно прибавить filStartPos ПОСЛЕДНЕЙ + chunkSize ПОСЛЕДНЕЙ чанка
        private int calcTotalAudioSize(ref int size)
        {
            // Sums chunkSizeArr into size and returns 0; it returns 1 without touching size when
            // there is nothing to sum.
            if(parser == null || chunkSizeArr == null || chunkSizeArr.Count <= 0)
            {
                return 1;
            }
          
            try
            {
                size = 0;

                foreach (int val in chunkSizeArr)
                {
                    size += val;
                }

                return 0;
            }catch
                {
                    size = 0;
                    return 1;
                }
        }
    
        /// <summary>
        /// Returns true only when the whole configuration succeeds. If Open was never called or
        /// failed early, the list properties can still be null.
        /// </summary>
        public bool Open()
        {           
            bool result = true;

            try
            {
                if(configThreadModel() != State.ErrorCode.ALL_RIGTH)
			    {
				     result = false;
			    }
			
	            // Kilobytes, rounded down: 2048 bytes give 2 and 1023 give 0. This line runs even
	            // after a failed configuration and uses whatever totalAudioSize holds.
	            fullFileSize = (int)(totalAudioSize / 1024.0); // в Кбайтах		
            }
            catch
            {
                result = false;
            }


            return result;
        }



#region геттеры    
    /// <summary>
    /// These are the original chunk offsets in the source file from stco, not the packed
    /// newStartPos values.
    /// </summary>
    public List<int> StartPosition
    {
        get { return chunkOffsetArr; }
    }

    public List<int> ChunkSize
    {
        get { return this.chunkSizeArr; }
    }

    /// <summary>
    /// Bytes, widened from the int sum computed by calcTotalAudioSize.
    /// </summary>
    public long TotalSize
    {
        get { return this.totalAudioSize; }
    }

    public List<int> SampleSizeInfo
    {
        get { return this.sampleSizesArr; }
    }

#endregion
}  
}
