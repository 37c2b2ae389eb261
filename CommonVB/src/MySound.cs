using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace CommonVB
{

    //Файл для расшариваня между VB и C# классов
	[System.Serializable]
	public class MySound
	{
		//Класс для работы с вав-файлами и аудиосигналами в целом

		public int[] Samples;
		//Массив отсчетов сигнала

		//Открытые члены класса
		public string FileName;
		//Имя файла, если известно

		//Закрытые члены класса
		private byte[] _SoundArray;
		private int[] _SegmentsArray;
		//Собственно массив звука

		//Заголовок вав-файла. Стандартный для РСМщиков
		private short _NChanels;
		private short _NByteSempl;
		private int _SamplingRate;
		private int _NByteSec;
		//Закрытые члены класса END
		private short _WavFormat;
		private long _Length;

		//Обявления методов, функций и подпрограмм

		//Методы API для прослушивания PCM-звука
		[System.Runtime.InteropServices.DllImport("winmm.dll", EntryPoint="PlaySound", SetLastError=true, CharSet=System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling=true)]
		private static extern int PlaySound(byte[] data, System.IntPtr hMod, int hwFlags);

		private const int SND_ASYNC = 0x1;
		private const int SND_SYNC = 0x0;
		private const int SND_MEMORY = 0x4;
		private const int SND_PURGE = 0x40;
		//END Обявления методов, функций и подпрограмм

		//Конструкторы класса
		public MySound(string WavFileName)
		{
			// On any failure the error is only shown in a message box and the object is left
			// part-built, with Samples or the header fields possibly unset.
			try
			{
				//Открываем файл
				System.IO.FileStream FS = new System.IO.FileStream(WavFileName, System.IO.FileMode.Open);
				//Массив, куда считываем
				this._SoundArray = new byte[(int)FS.Length];
				// A single Read call is trusted to fill the whole buffer.
				FS.Read(this._SoundArray, 0, (int)FS.Length);
				FS.Close();
				//Извлечение признаков из заголовка
				this.ExtractWavHeader();
				//Количество отсчетов
				int NSamples = (int)System.Math.Round((this._SoundArray.Length - 44) / (double)(this._NByteSempl));
				// The array has one slot more than the frame count, and the loop below stops at
				// NSamples - 4, so the last few entries always stay 0. For example, 44 + 4000 data
				// bytes with a block size of 4 give 1000 frames, 1001 slots and indices 0..996
				// filled.
				this.Samples = new int[NSamples + 1];
                int i = 0;

				//Попробуем перегнать весь массив отсчетов сходу
                int index = NSamples - 4;
                for (i = 0; i <= index; i++)
                {
                    // _NByteSempl is the block size of a whole frame, so dividing by the channel
                    // count gives the bytes per sample of one channel. The stride is that size
                    // times the channels, so only the first channel of each frame is read. For
                    // stereo 16-bit that is 4 / 2 = 2, and frame i starts at 44 + i * 4.
                    if (this._NByteSempl / (double)this._NChanels == 2)
                    {
                        this.Samples[i] = System.BitConverter.ToInt16(this._SoundArray, 44 + (i * 2 * this._NChanels));
                    }
                    else if (this._NByteSempl / (double)this._NChanels == 4)
                    {
                        this.Samples[i] = System.BitConverter.ToInt32(this._SoundArray, 44 + (i * 4 * this._NChanels));
                    }
                    else if (this._NByteSempl / (double)this._NChanels == 1)
                    {
                        // 8-bit data is stored unsigned, so these values are in 0..255, not
                        // centred on zero.
                        this.Samples[i] = this._SoundArray[44 + (i * this._NChanels)];
                    }
                }
                this.FileName = WavFileName;
            }
			catch (System.Exception e)
			{
                Interaction.MsgBox(e.ToString(), MsgBoxStyle.OkOnly, null);
            }		
		}
		//END Конструкторы класса

        //Алтернативный конструктор из байтового массива
		public MySound(byte[] SndArray)
		{
            int i = 0;
			this._SoundArray = SndArray;
			//Извлечение признаков из заголовка
			this.ExtractWavHeader();
			//Количество отсчетов
			int NSamples = (int)System.Math.Round((this._SoundArray.Length - 44) / (double)(this._NByteSempl));
			this.Samples = new int[NSamples + 1];

			//Попробуем перегнать весь массив отсчетов сходу
            int index = NSamples - 4;
            for (i = 0; i <= index; i++)
            {
                if (this._NByteSempl / (double)this._NChanels == 2)
                {
                    this.Samples[i] = System.BitConverter.ToInt16(this._SoundArray, 44 + (i * 2 * this._NChanels));
                }
                else if (this._NByteSempl / (double)this._NChanels == 4)
                {
                    this.Samples[i] = System.BitConverter.ToInt32(this._SoundArray, 44 + (i * 4 * this._NChanels));
                }
                else if (this._NByteSempl / (double)this._NChanels == 1)
                {
                    this.Samples[i] = this._SoundArray[44 + (i * this._NChanels)];
                }
            }
		}
		//END Конструкторы класса

		//Свойства класса
		public short NChanels
		{
			get
			{
				return this._NChanels;
			}
		}

		public short NByteSempl
		{
			get
			{
				return this._NByteSempl;
			}
		}

		public int SamplingRate
		{
			get
			{
				return this._SamplingRate;
			}
		}

		/// <summary>
		/// The setter swaps the buffer without re-reading the header, so Samples and the header
		/// fields keep their old values.
		/// </summary>
		public byte[] SoundArray
		{
			get
			{
				return this._SoundArray;
			}
			set
			{
				this._SoundArray = value;
			}
		}
		//END Свойства класса

		//Функции, процедуры и подпрограммы класса

		//Извлечение признаков из заголовка
		private void ExtractWavHeader()
		{
            // Fixed PCM header offsets: format at 20, channels at 22, rate at 24, bytes per second
            // at 28, block size at 32 and data size at 40. Sample data is always assumed to start
            // at byte 44.
            this._NChanels = System.BitConverter.ToInt16(this._SoundArray, 22);
            this._NByteSempl = System.BitConverter.ToInt16(this._SoundArray, 32);
            this._SamplingRate =  System.BitConverter.ToInt32(this._SoundArray, 24);
			//Сколько байт в секунду
			this._NByteSec = System.BitConverter.ToInt32(this._SoundArray, 28);
			this._WavFormat =  System.BitConverter.ToInt16(this._SoundArray, 20);
			//Длительность записи
			this._Length =   (long)(System.Math.Round((double)System.BitConverter.ToInt32(this._SoundArray, 40) / (double)(this._NByteSempl)));
            //Случай плохого заголовка
            if (this._Length == 0)
                this._Length = (long)(System.Math.Round((this._SoundArray.Length - 44) / (double)this._NByteSempl));
		}

        //MyMove и связанные с ней функции служат для перевода типов данных, в частности, VB7-стиля
        //байтового массива в байты и целые
        //Ранний вариант (VB 2002)
		private void MyMove(object Source, ref object Target, int SourceIndex)
		{
            System.IntPtr m = default(System.IntPtr);
            System.IntPtr Addr;
            int Size;
            // Byte-array source: read 2 or 4 bytes at SourceIndex into Target, using Target's own
            // size. Any other source: write its bytes into the Target array at SourceIndex.
            if (Source.GetType() == typeof(byte[]))
			{
				// The block is as large as Target's type; Target itself is not passed.
				object[] Args = new object[] {System.Runtime.InteropServices.Marshal.SizeOf(Target)};
				bool[] CopyBack = new bool[] {false};
                object ObjAddr = NewLateBinding.LateGet(null, typeof(System.Runtime.InteropServices.Marshal), "AllocHGlobal", Args, null, null, CopyBack); if (CopyBack[0]) Target = Args[0];
				if (ObjAddr == null)
				{
                    m = System.IntPtr.Zero;
				} else m = (System.IntPtr)ObjAddr;
                Addr = m;
                Size = System.Runtime.InteropServices.Marshal.SizeOf(Target);

				Args = new object[] {Source, SourceIndex, Addr, Size};
				CopyBack = new bool[] {true, true, true, true};
                NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "Copy", Args, null, null, CopyBack, true);
                if (CopyBack[0]) Source = Args[0]; if (CopyBack[1]) SourceIndex = (int)Conversions.ChangeType(Args[1], typeof(int)); if (CopyBack[2]) Addr = (System.IntPtr)Conversions.ChangeType(Args[2], typeof(System.IntPtr)); if (CopyBack[3]) Size = (int)Conversions.ChangeType(Args[3], typeof(int));

				switch (Size)
				{
					case 2:
						Target = System.Runtime.InteropServices.Marshal.ReadInt16(Addr);
						break;
					case 4:
						Target = System.Runtime.InteropServices.Marshal.ReadInt32(Addr);
						break;
				}
			}
			else
			{
				// The block is as large as Source's type; Source itself is not passed.
				object[] Args2 = new object[] {System.Runtime.InteropServices.Marshal.SizeOf(Source)};
				bool[] CopyBack = new bool[] {false};
                object ObjAddr = NewLateBinding.LateGet(null, typeof(System.Runtime.InteropServices.Marshal), "AllocHGlobal", Args2, null, null, CopyBack); if (CopyBack[0]) Source = Args2[0];
				if (ObjAddr == null)
				{
                    m = System.IntPtr.Zero;
				} else m = (System.IntPtr)ObjAddr;
                Addr = m;
                Size = System.Runtime.InteropServices.Marshal.SizeOf(Source);
				switch (Size)
				{
					case 2:
                        Args2 = new object[] { Addr, Source }; CopyBack = new bool[] { true, true }; NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "WriteInt16", Args2, null, null, CopyBack, true); if (CopyBack[0]) Addr = (System.IntPtr)Conversions.ChangeType(Args2[0], typeof(System.IntPtr)); if (CopyBack[1]) Source = Args2[1];
						break;
					case 4:
						System.Runtime.InteropServices.Marshal.WriteInt32(Addr, Conversions.ToInteger(Source));
						break;
				}

				Args2 = new object[] {Addr, Target, SourceIndex, Size};
				CopyBack = new bool[] {true, true, true, true};
                NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "Copy", Args2, null, null, CopyBack, true);
                if (CopyBack[0]) Addr = (System.IntPtr)Conversions.ChangeType(Args2[0], typeof(System.IntPtr)); if (CopyBack[1]) Target = Args2[1]; if (CopyBack[2]) SourceIndex = (int)Conversions.ChangeType(Args2[2], typeof(int)); if (CopyBack[3]) Size = (int)Conversions.ChangeType(Args2[3], typeof(int));
			}

			// The unmanaged buffer is freed on both paths, so Addr must not be used after this
			// line.
			System.Runtime.InteropServices.Marshal.FreeHGlobal(Addr);

		}

		//Второй вариант MyMove (VB 2005). Пока зарезервировано.
		private void MyMove2(object Source, ref object Target, int SourceIndex)
		{
			System.Runtime.InteropServices.GCHandle ObjGCH;
			System.IntPtr Addr;
			int Size;
			object[] Args;
			bool[] CopyBack;
			if (Source.GetType() == typeof(byte[]))
			{
				ObjGCH = System.Runtime.InteropServices.GCHandle.Alloc(Target, System.Runtime.InteropServices.GCHandleType.Pinned);
                Addr = ObjGCH.AddrOfPinnedObject();
				Size = System.Runtime.InteropServices.Marshal.SizeOf(Target);

				Args = new object[] {Source, SourceIndex, Addr, Size};
				CopyBack = new bool[] {true, true, true, true};
                NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "Copy", Args, null, null, CopyBack, true);
                if (CopyBack[0]) Source = Args[0]; if (CopyBack[1]) SourceIndex = (int)Conversions.ChangeType(Args[1], typeof(int)); if (CopyBack[2]) Addr = (System.IntPtr)Conversions.ChangeType(Args[2], typeof(System.IntPtr)); if (CopyBack[3]) Size = (int)Conversions.ChangeType(Args[3], typeof(int));

				switch (Size)
				{
					case 2:
						Target = System.Runtime.InteropServices.Marshal.ReadInt16(Addr);
						break;
					case 4:
						Target = System.Runtime.InteropServices.Marshal.ReadInt32(Addr);
						break;
				}
			}
			else
			{
				ObjGCH = System.Runtime.InteropServices.GCHandle.Alloc(Source, System.Runtime.InteropServices.GCHandleType.Pinned);
                Addr = ObjGCH.AddrOfPinnedObject();
                Size = System.Runtime.InteropServices.Marshal.SizeOf(Source);

				switch (Size)
				{
					case 2:
                        Args = new object[] { Addr, Source }; CopyBack = new bool[] { true, true }; NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "WriteInt16", Args, null, null, CopyBack, true); if (CopyBack[0]) Addr = (System.IntPtr)Conversions.ChangeType(Args[0], typeof(System.IntPtr)); if (CopyBack[1]) Source = Args[1];
						break;
					case 4:
						System.Runtime.InteropServices.Marshal.WriteInt32(Addr, Conversions.ToInteger(Source));
						break;
				}

				Args = new object[] {Addr, Target, SourceIndex, Size};
				CopyBack = new bool[] {true, true, true, true};
                NewLateBinding.LateCall(null, typeof(System.Runtime.InteropServices.Marshal), "Copy", Args, null, null, CopyBack, true);
                if (CopyBack[0]) Addr = (System.IntPtr)Conversions.ChangeType(Args[0], typeof(System.IntPtr)); if (CopyBack[1]) Target = Args[1]; if (CopyBack[2]) SourceIndex = (int)Conversions.ChangeType(Args[2], typeof(int)); if (CopyBack[3]) Size = (int)Conversions.ChangeType(Args[3], typeof(int));
			}

			// The pinned handle is released here, and it must be freed exactly once.
			ObjGCH.Free();
		}

		//Добавление в конец файла. Подходит для одного файла
		public void Append(byte[] SndArray)
		{
			//Добавление с сохранением информации, какие и где добавлены сегменты
			int OldSize = this._SoundArray.Length;
			// The appended array is copied whole, header included, and the header of the combined
			// array is not updated. Each appended piece should be a complete WAV of its own,
			// because PlaySound plays each one alone.
			this._SoundArray = (byte[])Utils.CopyArray(this._SoundArray, new byte[OldSize + SndArray.Length]);
			SndArray.CopyTo(this._SoundArray, OldSize);
			// Layout: element 0 is the length of the original sound, which is also the offset of
			// the first appended piece. Each later element is the length of one appended piece.
			// For an original of 1044 bytes and pieces of 500 and 300 bytes this gives [1044, 500,
			// 300].
			if (this._SegmentsArray == null)
			{
				this._SegmentsArray = new int[1];
				this._SegmentsArray[0] = OldSize;
			}
			OldSize = this._SegmentsArray.Length;
			this._SegmentsArray = (int[])Utils.CopyArray(this._SegmentsArray, new int[OldSize + 1]);
			this._SegmentsArray[OldSize] = SndArray.Length;
		}

		public void Concatenate(byte[] SndArray)
		{
			//Вставка остальных сегментов без сохранения информации по вставкам
			int OldSize = this._SoundArray.Length;

			// The 44-byte header of the added array is skipped and only its data is appended. Its
			// format is assumed to match this one.
			int Length = SndArray.Length - 44;

			//Изменяем размер файла
			this._SoundArray = (byte[])Utils.CopyArray(this._SoundArray, new byte[OldSize + Length]);
			//Вставляем
			Array.Copy(SndArray, 44, this._SoundArray, OldSize, Length);

			//Заполняем новый заголовок
			int ByteSize = OldSize + Length - 8;

			object Value = this._SoundArray;
			// MyMove with an int source writes its 4 bytes into the target array at the given
			// index.
			this.MyMove(ByteSize, ref Value, 4);
            this._SoundArray = (byte[])Value;

			ByteSize = OldSize + Length - 44;
			Value = this._SoundArray;
			this.MyMove(ByteSize, ref Value, 40);
            this._SoundArray = (byte[])Value;
		}

		//Преобразует звуковой массив в массив точек для дальнейшей работы с ним в Графике PointF
		public System.Drawing.PointF[] SoundArrayToPointF()
		{
            // _NByteSempl is the block size of a whole frame, so this is one point a frame.
            int PointsNumber = (int)System.Math.Round((this._SoundArray.Length - 44) / (double)this._NByteSempl);
			System.Drawing.PointF[] SoundPoints = new System.Drawing.PointF[PointsNumber];

			short Sample;
			int intSample;
            int i = 0;

            int index = PointsNumber - 1;
            for (i = 0; i <= index; i++)
            {
                SoundPoints[i].X = i;
                // As in the constructors, the width of one channel's sample decides, and the first
                // channel of each frame is read.
                if (this._NByteSempl / (double)this._NChanels == 2)
                {
                    Sample = System.BitConverter.ToInt16(this._SoundArray, 44 + (i * 2 * this._NChanels));
                    SoundPoints[i].Y = Sample;
                }
                else if (this._NByteSempl / (double)this._NChanels == 4)
                {
                    intSample = System.BitConverter.ToInt32(this._SoundArray, 44 + (i * 4 * this._NChanels));
                    SoundPoints[i].Y = intSample;
                }
                else if (this._NByteSempl / (double)this._NChanels == 1)
                {
                    SoundPoints[i].Y = this._SoundArray[44 + (i * this._NChanels)];
                }
            }
			return SoundPoints;
		}

		//Запись в файл
		public void SaveToWavFile(string FileName)
		{
			byte[] SoundArray = null;
            object Value = 0;
			int CutLength = 0;

			// Once anything has been appended, the file is cut to the RIFF size at offset 4 plus 8
			// bytes. Appended pieces lie beyond that size, so they are not written.
			if (this._SegmentsArray == null)
			{
				SoundArray = this._SoundArray;
			}
			else
			{
				//Выяснение длины нужного файла
				this.MyMove(this._SoundArray, ref Value, 4);
                CutLength = Conversions.ToInteger(Value);
				CutLength = CutLength + 8;
				SoundArray = new byte[CutLength];
				Array.Copy(this._SoundArray, 0, SoundArray, 0, CutLength);
			}

			// Created only now, so a failure above leaves no open or emptied file.
			System.IO.FileStream FS = new System.IO.FileStream(FileName, System.IO.FileMode.Create);
			FS.Write(SoundArray, 0, SoundArray.Length);
			FS.Close();
		}

		//Озвучка
		public void PlaySound()
		{

            // Without SND_ASYNC the call blocks until playback ends, so the main sound and then
            // each piece play one after another.
            PlaySound(this._SoundArray, System.IntPtr.Zero, SND_MEMORY);
            //Озвучка с паузами
            if (this._SegmentsArray != null)
            {
                int PieceStart = 0;
                int Counter = 0;
                byte[] TempSound = null;
                // PieceStart adds up to the start offset of each piece. With [1044, 500, 300] it copies
                // 500 bytes from 1044, then 300 bytes from 1544.
                for (Counter = 0; Counter <= this._SegmentsArray.Length - 2; Counter++)
                {
                    TempSound = new byte[this._SegmentsArray[Counter + 1]];
                    PieceStart = PieceStart + this._SegmentsArray[Counter];
                    Array.Copy(this._SoundArray, PieceStart, TempSound, 0, this._SegmentsArray[Counter + 1]);
                    //Массив с одним сегментом
                    PlaySound(TempSound, System.IntPtr.Zero, SND_MEMORY);
                }
            }
		}

		public void StopPlaySound()
		{
			// After this the object holds no sound data. Playing, saving or appending needs a new
			// SoundArray first.
			this._SoundArray = null;
			// SND_PURGE with no data stops whatever sound is currently playing.
			PlaySound(this._SoundArray, System.IntPtr.Zero, SND_PURGE);
		}

		//Функции, процедуры и подпрограммы класса END
	}

}
