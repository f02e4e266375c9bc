/*
 * Reads the first 512 KiB of an MP4-style file, local or over HTTP, and extracts one audio track's
 * sample tables. These are the chunk offsets from stco, the samples-per-chunk runs from stsc and
 * the per-sample sizes from stsz. parseAudioTable fetches the bytes and hands them to parse, which
 * finds the tkhd with the wanted track ID, then an hdlr with a "soun" handler, then the three
 * tables after it. After a successful parse, getSampleCountInOneChunkArray must run before
 * calcChunkSizeArray, because the second works from the per-chunk list the first fills. The lists
 * are fields reused across calls, and parseAudioTable clears three of them at its start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;

namespace TrackDownloaderLib 
{
	public class AudioTableParser	
	{	
		/// <summary>
		/// Serves both as the amount fetched and as the minimum file size. Files shorter than this
		/// are rejected, and parse never sees more than this many bytes, so tables lying past the
		/// first 524288 bytes are not found.
		/// </summary>
		private const int META_BUFFER_LENGTH = 524288; //0.5 MByte
		/// <summary>
		/// Compared with the track ID read from each tkhd; it keeps the value given to the
		/// constructor.
		/// </summary>
		private uint trackID;
		private String uri;
		private UriType type;
		private int chunkCount;
		private int sampleCount;
		/// <summary>
		/// chunkOffset holds the stco entries in file order. sampleCountInOneChunk maps each stsc
		/// first-chunk number to its samples-per-chunk value. sampleCountInOneChunkList is that map
		/// expanded to one value per chunk, and sampleSize holds the stsz entries in sample order.
		/// </summary>
		List<int> chunkOffset;
		Hashtable sampleCountInOneChunk;
		List<int> sampleCountInOneChunkList;
		List<int> sampleSize;
		long fileSize;
		/// <summary>
		/// parse sets each flag as it reads that table and returns as soon as all three are true,
		/// so later matches in the buffer are never examined.
		/// </summary>
		bool isStscProcessed;
		bool isStszProcessed;
		bool isStcoProcessed;


        State.ErrorCode generalError;
		public AudioTableParser(String uri, uint trackID)
		{

			this.uri = uri;
			this.trackID = trackID;

			//определяем тип URI
			if(uri == null || uri.Length <= 0)
			{
				type = UriType.NOT_DEF;
			}
			else if(uri.StartsWith("http") || uri.StartsWith("www"))
			{ 
				type = UriType.HTTP_FILE;
			}
			else
			{
				type = UriType.LOCAL_FILE;
			}
			

			chunkOffset = new List<int>();
			sampleCountInOneChunk = new Hashtable();
			sampleCountInOneChunkList = new List<int>();
			sampleSize = new List<int>();
		}		
		
		/// <summary>
		/// Returns the field itself, not a copy, so the next parseAudioTable call clears the list a
		/// caller is holding.
		/// </summary>
		public List<int> getChunkOffsetArray()
		{
			return chunkOffset;
		}

		/// <summary>
		/// This is the same list calcChunkSizeArray reads, and it is also cleared by each
		/// parseAudioTable call.
		/// </summary>
		public List<int> getSampleSizeArray()
		{
			return sampleSize;
		}

		/// <summary>
		/// Expands the stsc runs into one samples-per-chunk value for each chunk listed in stco.
		/// The keys, which are 1-based first-chunk numbers, are sorted in ascending order. Each run
		/// fills positions up to the chunk before the next key, and the last run fills up to
		/// chunkOffset.Count. Example: stsc {1→10, 3→5} with 4 chunks gives keyArr [1,3]. Positions
		/// 0 and 1 get 10 (index &lt; 3−1) and positions 2 and 3 get 5, giving [10,10,5,5]. Filling
		/// always starts at position 0, so the smallest key is treated as chunk 1.
		/// </summary>
		public List<int> getSampleCountInOneChunkArray()
		{
			
			if(chunkOffset == null || chunkOffset.Count <= 0 || sampleCountInOneChunk == null || sampleCountInOneChunk.Count <= 0){
				return null;
			}
		
			try
			{
				// The result list is a field reused on each call; clearing it stops a second call
				// from appending a second copy.
				sampleCountInOneChunkList.Clear();
				int chunkNum = chunkOffset.Count;
				int[] keyArr = new int[sampleCountInOneChunk.Count];
				List<int> tmpList = new List<int>();
			
				//извлекаем ключи ассоциативного массива
				foreach(int key in sampleCountInOneChunk.Keys)
				{
					tmpList.Add(key);
				}
			
				//производим сортировку извлеченных ключей
				int cnt = 0;
				// Each pass moves the smallest remaining key into keyArr. The loop stops with one
				// key left, which is stored last; with a single stsc entry the loop never runs.
				while (tmpList.Count > 1)
				{
					int min = tmpList[0];
					for (int i = 0; i < tmpList.Count; i++)
					{

						if (tmpList[i] < min)
						{
							min = tmpList[i];
						}
					}
					
					keyArr[cnt] = min;
					
					tmpList.Remove(min);
					
					cnt++;
				}
				
				keyArr[cnt] = tmpList[0];
				tmpList = null;			

				//создаем окончательный массив значений
				int index = 0;
				// diff is the 0-based position of the chunk named by the next key, because keys
				// count chunks from 1. A run whose next key is not past the current fill position
				// adds nothing.
				for(int i = 0; i < keyArr.Length - 1; i++)
				{	
					int diff = keyArr[i+1] - 1;

					for(; index < diff; index++ )
					{	
						sampleCountInOneChunkList.Add(Convert.ToInt32(sampleCountInOneChunk[keyArr[i]]));
					}
				}
				
				for(; index < chunkNum; index++)
				{
					sampleCountInOneChunkList.Add( Convert.ToInt32(sampleCountInOneChunk[keyArr[keyArr.Length - 1]]) );
				}
			
				return sampleCountInOneChunkList;
			}
			catch(Exception ex)
			{
				// Any exception yields null, the same result as empty input, so a caller cannot
				// tell the two apart.
				return null;
			}
		}

		/// <summary>
		/// Both counts are set only at the end of a successful parseAudioTable. After a failed
		/// parse they keep their earlier values.
		/// </summary>
		public int getChunkCount() {
			return chunkCount;
		}

		public int getSampleCount() {
			return sampleCount;
		}

		/// <summary>
		/// Sums the sizes of each chunk's samples, taken in order from sampleSize. Chunk i uses
		/// sampleCountInOneChunkList[i] sizes, starting where chunk i−1 stopped. Example: counts
		/// [2,1] and sizes [100,120,90] give [220,90]. It reads the list filled by
		/// getSampleCountInOneChunkArray, so if that has not run it returns null. If the counts ask
		/// for more samples than sampleSize holds, the out-of-range index lands in the catch and
		/// null is returned.
		/// </summary>
		public List<int> calcChunkSizeArray()
		{		
			if(sampleCountInOneChunkList == null || sampleCountInOneChunkList.Count <= 0){
				return null;
			}
		
			try
			{			
			
				List<int> chunkSizes = new List<int>();		
				
				int index = 0;
				int chunkSize = 0;
				int numberOfSamples = sampleCountInOneChunkList.Count;
				
				for(int i = 0; i < numberOfSamples; i++)
				{
					chunkSize = 0;
					for(int j = 0; j < sampleCountInOneChunkList[i]; j++){
						chunkSize += (sampleSize[index + j]);
					}
					
					chunkSizes.Add(chunkSize);
					
					index += sampleCountInOneChunkList[i];		
				}
				
				return chunkSizes;
			}
			catch(Exception ex)
			{
				return null;

			}
		}

		/// <summary>
		/// Resets the tables, gets the file length, fetches the first META_BUFFER_LENGTH bytes,
		/// parses them and checks that all three tables have entries. Only that full path returns
		/// ALL_RIGTH. The other codes name the step that failed, and any exception becomes
		/// PARSING_META_DATA_FATAL_ERROR.
		/// </summary>
		public State.ErrorCode parseAudioTable()
		{
			
			if(uri == null || uri.Length <= 0 || type == UriType.NOT_DEF)
			{
				return State.ErrorCode.VAL_NOT_DEF;
			}

			try
			{
				chunkOffset.Clear();
				sampleCountInOneChunk.Clear();
				sampleSize.Clear();
				// The flags must start false, because parse returns early once all three are true.
				isStscProcessed = isStszProcessed = isStcoProcessed = false;
                State.ErrorCode code;
                // getFileLength writes fileSize itself and then copies it through the ref
                // argument, which here is the same field. The result code is also kept in
                // generalError.
                if ((code = this.generalError = this.getFileLength(ref fileSize)) != State.ErrorCode.ALL_RIGTH)
                {
                    return code;
                }

				// A file shorter than the window is rejected outright rather than read in part, so
				// files under 512 KiB are never parsed.
				if(fileSize < META_BUFFER_LENGTH)
				{
					return State.ErrorCode.SMALL_FILE_LENGTH_ERROR;
				}
				
				byte[] buffer = null;
				if(type.Equals(UriType.HTTP_FILE))
				{
					if(!ValriNo.Misc.getByteSequenceFromHttp(uri, 0, META_BUFFER_LENGTH, ref buffer))
					{
						return State.ErrorCode.CAN_NOT_GET_BYTES_FROM_SERVER;
					}
				} else if(type.Equals(UriType.LOCAL_FILE))
				{
					if(!ValriNo.Misc.getByteSequenceFromFile(uri, 0, META_BUFFER_LENGTH, ref buffer))
					{
						return State.ErrorCode.CAN_NOT_GET_BYTES_FROM_DISK;
					}
				}else
				{
					return State.ErrorCode.VAL_NOT_DEF;
				}
				

				// The comparison with 0 works because 0 converts to ALL_RIGTH, the first ErrorCode
				// member; every other code counts as failure.
				if(parse(buffer) != 0)
				{
					return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
				}
				
				//проверки
				if(chunkOffset == null || chunkOffset.Count <= 0 || sampleCountInOneChunk == null ||
				  sampleCountInOneChunk.Count <= 0|| sampleSize == null || sampleSize.Count <= 0)
				{
					
					// parse can mark a table as read when none of its entries fitted in the
					// buffer, so each list is checked for at least one entry.
					return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
				}
				
				
				// sampleCount comes from the stsz entries and chunkCount from the stco entries.
				// They are not checked against each other here.
				sampleCount = sampleSize.Count;
				chunkCount = chunkOffset.Count;
				
                return State.ErrorCode.ALL_RIGTH;
			}
			catch(Exception ex)
			{				
				return State.ErrorCode.PARSING_META_DATA_FATAL_ERROR;
			}
		}        
		
		
		/// <summary>
		/// Returns the length in bytes both through fileLength and in the fileSize field. For a
		/// local path that does not exist, FileInfo.Length throws, and this comes back as
		/// LENGTH_FINDING_FATAL_ERROR rather than CAN_NOT_GET_FILE_LENGTH_FROM_DISK.
		/// </summary>
		public State.ErrorCode getFileLength(ref long fileLength)
		{	
			if(uri == null || uri.Length <= 0 || type == UriType.NOT_DEF)
			{
				return State.ErrorCode.VAL_NOT_DEF;
			}
			
			try
			{	
				switch (type)
				{				
					case UriType.HTTP_FILE:
					
						// Fails when the helper returns false or reports a length of zero or less.
						if(!ValriNo.Misc.getFileLengthFromHttp (uri, ref fileSize ) || fileSize <= 0)
						{
							return State.ErrorCode.CAN_NOT_GET_FILE_LENGTH_FROM_SERVER;
						}
						break;
				
					case UriType.LOCAL_FILE:
						System.IO.FileInfo f = new System.IO.FileInfo(uri);
						
						fileSize = f.Length;	
					
						if(fileSize <= 0)
						{
							return State.ErrorCode.CAN_NOT_GET_FILE_LENGTH_FROM_DISK;
						}
						break;
					
					default:
						fileSize = 0;
						return State.ErrorCode.VAL_NOT_DEF;
				}
				
				fileLength = fileSize;

                return State.ErrorCode.ALL_RIGTH;
			}
            catch 
			{	
				return State.ErrorCode.LENGTH_FINDING_FATAL_ERROR;
			}
			
		}


		/// <summary>
		/// Scans the buffer byte by byte for box names instead of walking box sizes. It looks first
		/// for "tkhd", then from that point for "hdlr" with handler "soun", then beyond it for
		/// "stsc", "stsz" and "stco" in any order. Each four-byte number is reversed before
		/// BitConverter.ToInt32, which reads it big-endian on a little-endian machine: bytes 00 00
		/// 01 2C give 300. Entries that would run past the buffer are dropped, and the table still
		/// counts as read.
		/// </summary>
		private State.ErrorCode parse (byte[] buffer)
		{
			if(buffer == null || buffer.Length <= 0){
				return State.ErrorCode.VAL_NOT_DEF;
			}
			
			try
			{
				for (int i = 0; i < buffer.Length; i++)
				{	
					char c = (char) buffer[i];
					
					if (c.Equals('t'))
					{
						
						if((i + 1) >= buffer.Length)
						{
							break;
						}
						
						char letter = (char) buffer[i + 1];
						if (letter.Equals('k'))
						{
							if((i + 2) >= buffer.Length){
								break;
							}
								
							letter = (char) buffer[i + 2];
							if (letter.Equals('h'))
							{


								if((i + 3) >= buffer.Length)
								{
									break;
								}
								
								letter = (char) buffer[i + 3];
								if (letter.Equals('d'))
								{
									//берем track id хедера и сравниваем его с заданным
										
									byte[] byteTrackId_LittleEndian = new byte[4];
									// The track ID sits 16 bytes after the first letter of "tkhd",
									// past the version/flags word and the two time fields of a
									// version 0 header.
									byteTrackId_LittleEndian[0] = buffer[i + 16];
									byteTrackId_LittleEndian[1] = buffer[i + 17];
									byteTrackId_LittleEndian[2] = buffer[i + 18];
									byteTrackId_LittleEndian[3] = buffer[i + 19];
										
									Array.Reverse(byteTrackId_LittleEndian);
									int curTrackId = BitConverter.ToInt32(byteTrackId_LittleEndian, 0);
									
									
									// If the ID does not match, the outer loop moves on to the
									// next "tkhd". If it matches, the search below starts at this
									// tkhd. When that search ends without all three tables, the
									// outer scan goes on from the next byte.
									if(curTrackId == trackID)
									{
										//ищем начало таблиц
										for (int j = i; j < buffer.Length; j++)
										{
											
											letter = (char) buffer[j];
											if (letter.Equals('h'))
											{
												
												if((j + 1) >= buffer.Length)
												{
													break;
												}
												
												letter = (char) buffer[j + 1];
												if (letter.Equals('d'))
												{
													
													
													if((j + 2) >= buffer.Length)
													{
														break;
													}
													
													letter = (char) buffer[j + 2];

													if (letter.Equals('l'))
													{
														
														if((j + 3) >= buffer.Length)
														{
															break;
														}
														
														letter = (char) buffer[j + 3];
														if (letter.Equals('r'))
														{
															//проверяем, действительно ли обнаружили "hdlr", а не совпадения букв
															if((j + 15) >= buffer.Length)
															{
																break;
															}
															
															// The handler type lies 12 bytes after the first
															// letter of "hdlr". Any other handler lets the j
															// loop go on to a later "hdlr", which may belong to
															// another track.
															char handlerLetter = (char) buffer[j + 12];
															if(handlerLetter.Equals('s'))
															{
																handlerLetter = (char) buffer[j + 13];
																if(handlerLetter.Equals('o'))
																{
																	handlerLetter = (char) buffer[j + 14];
																	if(handlerLetter.Equals('u'))
																	{
																		handlerLetter = (char) buffer[j + 15];
																		if(handlerLetter.Equals('n'))
																		{
																			//нашли кусок 
																			// передвигаемся к stbl
																			
																			//ищем начало служебных данных
																			
																			for (int k = j + 16; k < buffer.Length; k++)
																			{
																				
																				// This search runs from just past the handler type
																				// to the end of the buffer and does not stop at a
																				// track boundary.
																				letter = (char) buffer[k];
																				if (letter.Equals('s'))
																				{
																					//stsc
																					//stsz
																					//stco
																					
																					
																					if((k + 1) >= buffer.Length)
																					{
																						break;
																					}
																					
																					letter = (char) buffer[k + 1];
																					if (letter.Equals('t'))
																					{
																						
																						if((k + 2) >= buffer.Length)
																						{
																							break;
																						}
																						
																						letter = (char) buffer[k + 2];
																						if (letter.Equals('s'))
																						{
																							
																							if((k + 3) >= buffer.Length)
																							{
																								break;
																							}
																							
																							letter = (char) buffer[k + 3];
																							if (letter.Equals('c'))
																							{
																								//stsc найден
																								
																								if((k + 11) >= buffer.Length)
																								{
																									break;
																								}
																								
																								// In stsc the entry count is 8 bytes past the name,
																								// after the version/flags word. Entries of 12 bytes
																								// follow from offset 12: a first-chunk number, a
																								// samples-per-chunk value and a description index,
																								// of which the last is not read.
																								byte[] byteNumberOfEntries_LittleEndian = new byte[4];
																								byteNumberOfEntries_LittleEndian[0] = buffer[k + 8];
																								byteNumberOfEntries_LittleEndian[1] = buffer[k + 9];
																								byteNumberOfEntries_LittleEndian[2] = buffer[k + 10];
																								byteNumberOfEntries_LittleEndian[3] = buffer[k + 11];
																								
																								Array.Reverse(byteNumberOfEntries_LittleEndian);
																								int numberOfEntries = BitConverter.ToInt32(byteNumberOfEntries_LittleEndian, 0);
																								
																								//теперь цикл по всем таблицам и считываем их содержимое
																								for (int m = 0; m < numberOfEntries; m++)
																								{
																									//байты 4-7 - first_chunk
																									//байты 8-11 - samples_per_chunk
																									//байты 12-15 - id_sample_description

																									if((k + 24 + 12 * m) >= buffer.Length)
																									{
																										break;
																									}
																									
																									// For entry m, the first-chunk number is at
																									// k+12(m+1) and the sample count at k+16+12m. For
																									// example, m=1 reads from k+24 and k+28.
																									byte[] byteChunkNumber_LittleEndian = new byte[4];
																									byteChunkNumber_LittleEndian[0] = buffer[k + 12*(m + 1)];
																									byteChunkNumber_LittleEndian[1] = buffer[k + 12*(m + 1) + 1];
																									byteChunkNumber_LittleEndian[2] = buffer[k + 12*(m + 1) + 2];
																									byteChunkNumber_LittleEndian[3] = buffer[k + 12*(m + 1) + 3];
																									
																									Array.Reverse(byteChunkNumber_LittleEndian);
																									int chunkNumber = BitConverter.ToInt32(byteChunkNumber_LittleEndian, 0);																
																									
																									
																									byte[] byteNumberOfSamples_LittleEndian = new byte[4];
																									byteNumberOfSamples_LittleEndian[0] = buffer[k + 16 + m * 12];
																									byteNumberOfSamples_LittleEndian[1] = buffer[k + 16 + m * 12 + 1];
																									byteNumberOfSamples_LittleEndian[2] = buffer[k + 16 + m * 12 + 2];
																									byteNumberOfSamples_LittleEndian[3] = buffer[k + 16 + m * 12 + 3];
																									
																									Array.Reverse(byteNumberOfSamples_LittleEndian);
																									var numberOfSamples = BitConverter.ToInt32(byteNumberOfSamples_LittleEndian, 0);								
																									
																									// Hashtable.Add throws when the key is already
																									// present. A repeated first-chunk number, or a
																									// second stsc reached before the other tables,
																									// therefore ends the parse through the catch with
																									// PARSING_META_DATA_FATAL_ERROR.
																									sampleCountInOneChunk.Add(chunkNumber, numberOfSamples);
																								}
																								 
																								 
																								 // Returns as soon as the third table is in; until
																								 // then the k scan keeps looking for the others.
																								 isStscProcessed = true;
																								 if(isStcoProcessed && isStscProcessed && isStszProcessed)
																								 {
																									return State.ErrorCode.ALL_RIGTH; 
																								 }
																								
																							} else if(letter.Equals('z'))
																							{
																								//stsz найден
																								
																								if((k + 11) >= buffer.Length)
																								{
																									break;
																								}
																								
																								// In stsz the word at k+8 is the common sample size.
																								// Only 0 is accepted, meaning a per-sample table
																								// follows; any other value fails the parse. The
																								// entry count is at k+12, and the sizes start at
																								// k+16, 4 bytes each.
																								byte[] byteSampleSizeZero_LittleEndian = new byte[4];
																								byteSampleSizeZero_LittleEndian[0] = buffer[k + 8];
																								byteSampleSizeZero_LittleEndian[1] = buffer[k + 9];
																								byteSampleSizeZero_LittleEndian[2] = buffer[k + 10];
																								byteSampleSizeZero_LittleEndian[3] = buffer[k + 11];
																								
																								Array.Reverse(byteSampleSizeZero_LittleEndian);
																								int sampleSizeZero = BitConverter.ToInt32(byteSampleSizeZero_LittleEndian, 0);
																								
																								if(sampleSizeZero == 0)
																								{
																									
																									//кол-во entries
																									
																									byte[] byteNumberOfEntries_LittleEndian = new byte[4];
																									byteNumberOfEntries_LittleEndian[0] = buffer[k + 12];
																									byteNumberOfEntries_LittleEndian[1] = buffer[k + 13];
																									byteNumberOfEntries_LittleEndian[2] = buffer[k + 14];
																									byteNumberOfEntries_LittleEndian[3] = buffer[k + 15];
																									
																									Array.Reverse(byteNumberOfEntries_LittleEndian);
																									int numberOfEntries = BitConverter.ToInt32(byteNumberOfEntries_LittleEndian, 0);
																									
																									
																									
																									//теперь цикл по всем таблицам и считываем их содержимое
																									for (int cnt = 0; cnt < numberOfEntries; cnt++)
																									{																				
																										
																										if((k + 20 + 4 * cnt) >= buffer.Length)
																										{
																											break;
																										}
																										
																										
																										byte[] byteSampleSize_LittleEndian = new byte[4];
																										byteSampleSize_LittleEndian[0] = buffer[k + 16 + cnt * 4];
																										byteSampleSize_LittleEndian[1] = buffer[k + 16 + cnt * 4 + 1];
																										byteSampleSize_LittleEndian[2] = buffer[k + 16 + cnt * 4 + 2];
																										byteSampleSize_LittleEndian[3] = buffer[k + 16 + cnt * 4 + 3];
																										
																										Array.Reverse(byteSampleSize_LittleEndian);
																										var sizeOfSample = BitConverter.ToInt32(byteSampleSize_LittleEndian, 0);
																										
																										// A size that reads as negative, which is 2^31 or
																										// more as unsigned, fails the whole parse.
																										if(sizeOfSample < 0)
																										{
																											return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
																										}
																										
																										sampleSize.Add(sizeOfSample); //кол-во равно кол-ву записей, соответственно индекс равен индексу буфера.
																										
																									}
																								} else
																								{
																									return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
																								}
																								
																								isStszProcessed = true;
																								if(isStcoProcessed && isStscProcessed && isStszProcessed)
																								{
																									return State.ErrorCode.ALL_RIGTH; 
																								}
																								
																							}																						
																						} else {
																							
																							// Reached when the third letter is not 's'; a 'c'
																							// here followed by 'o' makes "stco".
																							if(letter.Equals('c'))
																							{
																								if((k + 3) >= buffer.Length)
																								{
																									break;
																								}
																								
																								letter = (char) buffer[k + 3];
																								if (letter.Equals('o'))
																								{
																									//stco found
																									
																									if((k + 11) >= buffer.Length){
																										break;
																									}
																									// In stco the entry count is at k+8, and the 32-bit
																									// chunk offsets start at k+12, 4 bytes each, stored
																									// in file order.
																									byte[] byteNumberOfEntries_LittleEndian = new byte[4];
																									byteNumberOfEntries_LittleEndian[0] = buffer[k + 8];
																									byteNumberOfEntries_LittleEndian[1] = buffer[k + 9];
																									byteNumberOfEntries_LittleEndian[2] = buffer[k + 10];
																									byteNumberOfEntries_LittleEndian[3] = buffer[k + 11];
																									
																									Array.Reverse(byteNumberOfEntries_LittleEndian);
																									int numberOfEntries = BitConverter.ToInt32(byteNumberOfEntries_LittleEndian, 0);
																									
																									//теперь цикл по всем таблицам и считываем их содержимое, чтобы определить stco
																									for (int m = 0; m < numberOfEntries; m++)
																									{
																										if((k + 16 + m*4) >= buffer.Length)
																										{
																											break;
																										}
																										
																										byte[] byteChunkOffset_LittleEndian = new byte[4];
																										byteChunkOffset_LittleEndian[0] = buffer[k + 12 + m * 4];
																										byteChunkOffset_LittleEndian[1] = buffer[k + 12 + m * 4 + 1];
																										byteChunkOffset_LittleEndian[2] = buffer[k + 12 + m * 4 + 2];
																										byteChunkOffset_LittleEndian[3] = buffer[k + 12 + m * 4 + 3];
																										
																										Array.Reverse(byteChunkOffset_LittleEndian);
																										int chunkOffs = BitConverter.ToInt32(byteChunkOffset_LittleEndian, 0);
																										

																										chunkOffset.Add(chunkOffs);	
																									}
																									
																									isStcoProcessed = true;
																									if(isStcoProcessed && isStscProcessed && isStszProcessed)
																									{
																										return State.ErrorCode.ALL_RIGTH; 
																									}
																									
																								}
																							}
																						}
																					}
																				}																
																			}
																		}
																	}
																}
															}															
														}
													}
												}
											}
										}			
									}
								}
							}
						}
					}
				}
				
				//конец перебора буфера
				if(isStcoProcessed && isStscProcessed && isStszProcessed)
				{
					// Reached only when the scan ends without an early return. The last table read
					// would already have returned if all three were in, so this normally yields
					// CAN_NOT_PARSE_META_DATA.
					return State.ErrorCode.ALL_RIGTH;
				}else {
					return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
				}
				
			}
			catch(Exception e)
			{
				// Any exception, such as a duplicate stsc key or an index outside the buffer, is
				// returned as PARSING_META_DATA_FATAL_ERROR.
				return State.ErrorCode.PARSING_META_DATA_FATAL_ERROR;
			}
			
		}

        /// <summary>
        /// Set once in the constructor from the URI prefix; it selects how the length and the bytes
        /// are fetched.
        /// </summary>
        public enum UriType
        {
            NOT_DEF,
            HTTP_FILE,
            LOCAL_FILE
        }
			
	}
}
