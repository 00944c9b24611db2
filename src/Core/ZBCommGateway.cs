/*
 * Runs Modbus read and write requests for one gateway connection on a background worker thread.
 * The constructor picks a serial, TCP or RTU-over-TCP master from the connection type and the
 * config string. Connect opens that master and starts CommWork, while StartRead and StartWrite
 * queue requests that CommWork takes one at a time. Results reach the caller only through posts to
 * the SynchronizationContext captured in Connect: register values via each register's SetValue,
 * and progress as tagged strings (STEP#, DEBUG#, DEBUGC#, ERROR#, END#) via the request callback.
 * Disconnect stops the worker with a KILL request before closing the master.
 */
using System;
using System.Threading;
using Modbus;

namespace ZMonitor.Core
{
	public class ZBCommGateway
	{
		private DeviceConnectionType connection_type;
		private ModbusMaster modbus_master;
		private Thread  comm_thread;
		/// <summary>
		/// Cleared by Disconnect and by a dequeued KILL request; CommWork checks it only between
		/// requests.
		/// </summary>
		private bool    comm_thread_running;
		/// <summary>
		/// Shared between the threads that call StartRead, StartWrite and Disconnect and the worker
		/// thread, which is its only consumer.
		/// </summary>
		private BlockingQueue<ZBCommRequestParameter>    queue;
        private CommConfig connection_config;

		public string   error;
		
		public ZBCommGateway(DeviceConnectionType conn_type, string comm_config)
		{
			error = "";

			connection_type = conn_type;
			modbus_master = null;
            connection_config = null;

			// An unsupported type leaves modbus_master and queue null and only sets error.
			switch(connection_type)
			{
			    case DeviceConnectionType.MODBUS_RTU:
                    {
                        SerialCommConfig jcfg = new SerialCommConfig(comm_config);
                        modbus_master = new ModbusMasterSerial(jcfg.PortName, jcfg.Baudrate, jcfg.Databits, jcfg.Parity, jcfg.Stopbits, jcfg.Handshake);
                        connection_config = jcfg;
                    }
				break;

			    case DeviceConnectionType.MODBUS_TCP:
                    {
                        TcpCommConfig jcfg = new TcpCommConfig(comm_config);
					    modbus_master = new ModbusMasterTCP(jcfg.Host, jcfg.TcpPort);
                        connection_config = jcfg;
                    }
				break;

                case DeviceConnectionType.MODBUS_RTU_OVER_TCP:
                    {
                        RtuOverTcpCommConfig jcfg = new RtuOverTcpCommConfig(comm_config);
                        modbus_master = new ModbusMasterRtuOverTCP(jcfg.Host, jcfg.TcpPort);
                        connection_config = jcfg;
                    }
                    break;

                default: 
                    error = "Connection Type not supported!"; 
                    break;
			}

			if(modbus_master != null)
			{
				// Uses ConfigManager.ModbusTimeout, whereas the device scanner sets
				// ConfigManager.ModbusScanTimeout for probing.
				modbus_master.RxTimeout = ConfigManager.ModbusTimeout;
				// ID starts at 0x00; it is a public setting that this class does not read itself.
				ID = 0x00;
								
				// Created with 256 as its constructor argument; Connect clears it again before
				// starting the worker.
				queue = new BlockingQueue<ZBCommRequestParameter>(256);
				queue.Clear();
			}
		}
		
		public void Dispose()
		{
			Disconnect();
		}

		//--------------------------------------------------------------
		// Public Property
		//--------------------------------------------------------------
		public byte ID
		{
			get;
			set;
		}

        /// <summary>
        /// Holds the parsed serial, TCP or RTU-over-TCP config, whose concrete type matches the
        /// connection type.
        /// </summary>
        public CommConfig ConnectionConfig
        {
            get
            {
                return connection_config;
            }
        }

        public BlockingQueue<ZBCommRequestParameter> Queue
        {
            get
            {
                return queue;
            }
        }

        /// <summary>
        /// Delegates to the master's state; Connect, Disconnect, StartRead and StartWrite all check
        /// it first.
        /// </summary>
        public bool Connected
        {
            get
            {
                return modbus_master.Connected;
            }
        }
        //--------------------------------------------------------------

		public void Connect()
		{
			// Does nothing if already connected. If opening fails, error is set and no worker
			// starts; nothing is returned, so callers must check Connected or error.
			if(!Connected)
			{
				try
				{
					modbus_master.Connect();
				}
				catch(Exception e)
				{
                    error = "Unable to open comunication!\r\n" + e.Message;
					return;
				}

				try
				{
					// Drops requests left over from an earlier session before the new worker
					// starts.
					queue.Clear();
					comm_thread = new Thread(new ParameterizedThreadStart(CommWork));
					comm_thread.IsBackground = true;
					comm_thread_running = true;

					// The worker posts every callback and SetValue through this context, so
					// Connect has to run on the thread whose context should receive them.
					comm_thread.Start(SynchronizationContext.Current);
				}
				catch(Exception e)
				{
                    error = "Unable to start comunication!\r\n" + e.Message;
				}
			}
		}

		public void Disconnect()
		{
			// Pending requests are dropped, then a KILL request is queued so that a worker waiting
			// in Dequeue receives an item and leaves its loop. The worker gets up to 5000 ms to
			// finish its current request. The finally block then aborts it and closes the master,
			// and it runs even if the join throws.
			if(Connected)
			{
				// The KILL request carries null registers and a null callback, so the worker posts
				// nothing for it.
				ZBCommRequestParameter r = new ZBCommRequestParameter();
                    
				try
				{
					queue.Clear();
					comm_thread_running = false;
					r.op                = ZBCommRequestParameter.Op.KILL;
					r.registers         = null;
					r.callback          = null;
					queue.Enqueue(r);
					comm_thread.Join(5000);
				}
				catch(Exception e)
				{
                    error = "Unable to close comunication!\r\n" + e.Message;
				}
				finally
				{
					comm_thread.Abort();
					modbus_master.Disconnect();
				}
			}
		}
        
		/// <summary>
		/// Returns SUCCESS once the request is queued, not when it is done; completion is reported
		/// by an END# message. Returns ERROR for a null or empty list, when not connected, or if
		/// Enqueue throws. cb must be non-null. Register values arrive later through their SetValue
		/// on the captured context.
		/// </summary>
		public Result StartRead(DeviceRegister[] reglist, byte slave_address, ZBCommCallback cb, string ui_msg)
		{
			if((reglist != null) && (reglist.Length > 0) && Connected)
			{
				ZBCommRequestParameter  r = new ZBCommRequestParameter();

				r.op                    = ZBCommRequestParameter.Op.READ;
                r.slave_address         = slave_address;
				r.registers             = reglist;
				r.callback              = new SendOrPostCallback(cb.Invoke);
				r.callback_message      = ui_msg;
				
				try
				{
					queue.Enqueue(r);
				}
				catch(Exception e)
				{
					return Result.ERROR;
				}

				return Result.SUCCESS;
			}

			return Result.ERROR;
		}

		/// <summary>
		/// Same contract as StartRead. Each register's PendingData is read by the worker when it
		/// reaches that register, not when the request is queued.
		/// </summary>
		public Result StartWrite(DeviceRegister[] reglist, byte slave_address, ZBCommCallback cb, string ui_msg)
		{
			if((reglist != null) && (reglist.Length > 0) && Connected)
			{
				ZBCommRequestParameter  r = new ZBCommRequestParameter();

				r.op                    = ZBCommRequestParameter.Op.WRITE;
                r.slave_address = slave_address;
				r.registers             = reglist;
				r.callback              = new SendOrPostCallback(cb.Invoke);
				r.callback_message      = ui_msg;

				try
				{
					queue.Enqueue(r);
				}
				catch(Exception e)
				{
					return Result.ERROR;
				}

				return Result.SUCCESS;
			}
			
			return Result.ERROR;
		}

		/// <summary>
		/// Takes one request at a time, so requests run in queue order and never overlap on the
		/// master. A READ groups registers into multi-register Modbus reads, and a WRITE sends one
		/// single write per entry. Both stop at the first failed transfer, and register_ok counts
		/// the registers that succeeded for the END# message.
		/// </summary>
		private void CommWork(object ui_context_object)
		{
			SynchronizationContext synch_context = ui_context_object as SynchronizationContext;

			while(comm_thread_running)
			{
				try
				{
					ZBCommRequestParameter r = queue.Dequeue();

					// This inner try keeps a failure inside one request away from the outer catch,
					// so only that request is abandoned.
					try
					{
						int register_ok = 0;

						// A KILL request has no registers and no callback, so after the flag is
						// set it falls through without posting anything, and the loop then ends.
						if(r.op == ZBCommRequestParameter.Op.KILL)
						{
							comm_thread_running = false;
						}
								
						if((r.registers != null) && (r.registers.Length > 0))
						{
							bool modbus_error = false;
							string next_register = "";

							if(r.callback != null)
							{
								// STEP# messages report progress as N of TOT registers; during
								// reads N is the index after the batch, so it counts the registers
								// covered so far.
								synch_context.Post(r.callback, string.Format("STEP#N=0 TOT={0}", r.registers.Length));
							}

							if(r.callback != null)
							{
								// Sends a separator line for the debug log at the start of every
								// request that has registers.
								synch_context.Post(r.callback, "DEBUG#\\b---------------------------------------------------------------------------------------------------------------------------------------");
							}

							if(r.op == ZBCommRequestParameter.Op.READ)
							{
								// index is advanced inside the body: once for the batch start and
								// once for each register merged into the batch.
								for(int index=0; (index<r.registers.Length) && !modbus_error; )
								{
									// start_index remembers where this batch begins in
									// r.registers, so reply values can be matched back to their
									// register objects.
									int start_index = index;
									ushort start_address = r.registers[index].Descriptor.Address;
									ushort num_reg = 1;

									ModbusDBTables type = r.registers[index].ModbusRegisterType;

									index++;
									// Merges the following registers while their addresses
									// continue without a gap and their table matches. Example:
									// holding registers at 100, 101 and 102 followed by an input
									// register at 103 give one read of 3 holding registers from
									// 100, then one read of 1 input register at 103. Registers not
									// sorted by address are read one or a few at a time.
									while(		(index<r.registers.Length) 
										     && (r.registers[index].Descriptor.Address == (start_address + num_reg))
                                             && (r.registers[index].ModbusRegisterType == type))
									{
										num_reg++;
										index++;

										// num_reg is checked after each increment, so a batch
										// stops at exactly 2000 bits for coils and discrete
										// inputs, or 125 words for input and holding registers,
										// the Modbus per-request limits; the remaining registers
										// continue in a new batch.
										if(	   (      (type == ModbusDBTables.COIL_REGISTERS)       && (num_reg >= 0x07D0))       //0x07D0 = 2000 bit max  
											   ||((type == ModbusDBTables.DISCRETE_INPUTS_REGISTERS) && (num_reg >= 0x07D0))       //0x07D0 = 2000 bit max           
									           || ((type == ModbusDBTables.INPUT_REGISTERS)          && (num_reg >= 0x007D))       //0x007D =  125 reg max  
											   || ((type == ModbusDBTables.HOLDING_REGISTERS)        && (num_reg >= 0x007D)))      //0x007D =  125 reg max           
										{
											break;
										}
									}
									
									// A table not listed here is skipped with no transfer and no
									// error, and its registers are counted neither as read nor as
									// failed.
									switch(type)
									{
										case ModbusDBTables.DISCRETE_INPUTS_REGISTERS:
			                                // Labels the batch with its address range, e.g. start
			                                // 100 with 3 registers gives StatusRegister[100-102],
			                                // which is used in the DEBUG#, STEP# and ERROR# text.
			                                next_register = string.Format("StatusRegister[{0}-{1}]", start_address, start_address + num_reg - 1);
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, "DEBUG#Reading " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_READING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
			                                // A null reply, or one shorter than num_reg, counts as
			                                // a failure; otherwise value jndex goes to register
			                                // start_index + jndex.
			                                bool[] input_status = modbus_master.ReadDiscreteInputs(r.slave_address, start_address , num_reg);
			                                if(r.callback != null)                       
			                                {
			                                    // The master's QueryDetails for the transfer just
			                                    // made is posted whether or not it succeeded.
			                                    synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                if((input_status != null) && (input_status.Length >= num_reg))
	  		                                {
				                                for(int jndex=0; jndex<num_reg; jndex++)
						                        {
					                                // SetValue runs later on the captured context, not
					                                // on this thread, so register values change
					                                // asynchronously after the read.
					                                synch_context.Post(r.registers[start_index + jndex].SetValue, input_status[jndex]);
						                        }  

			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok += num_reg;
			                                }
			                                else
									        {
										        // Ends the batch loop: the remaining registers are
										        // not read, and register_ok keeps only what earlier
										        // batches returned.
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
			                                        // ERROR# carries the master's error code both as a
			                                        // number and as a name, plus the range that failed.
			                                        synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_READING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;

			                            // Same pattern as discrete inputs, except each value is a
			                            // 16-bit ushort.
			                            case ModbusDBTables.INPUT_REGISTERS:
			                                next_register = string.Format("InputRegister[{0}-{1}]", start_address, start_address+num_reg-1);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUG#Reading " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_READING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
			                                ushort[] reg_value = modbus_master.ReadInputRegisters(r.slave_address, start_address, num_reg);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                if((reg_value != null) && (reg_value.Length >= num_reg))
	  		                                {
				                                for(int jndex=0; jndex<num_reg; jndex++)
						                        {
					                                synch_context.Post(r.registers[start_index + jndex].SetValue, reg_value[jndex]);
						                        }  

			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok += num_reg;
			                                }
			                                else
									        {
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_READING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;

			                            case ModbusDBTables.COIL_REGISTERS:
			                                next_register = string.Format("CoilRegister[{0}-{1}]", start_address, start_address + num_reg - 1);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUG#Reading " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_READING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
			                                bool[] coil_status = modbus_master.ReadCoils(r.slave_address, start_address, num_reg);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                if((coil_status != null) && (coil_status.Length >= num_reg))
	  		                                {
				                                for(int jndex=0; jndex<num_reg; jndex++)
						                        {
                                                    synch_context.Post(r.registers[start_index + jndex].SetValue, coil_status[jndex]);
						                        }  

			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok += num_reg;
			                                }
			                                else
									        {
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_READING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;

			                            case ModbusDBTables.HOLDING_REGISTERS:
			                                next_register = string.Format("HoldingRegister[{0}-{1}]", start_address, start_address + num_reg - 1);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUG#Reading " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_READING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
			                                ushort[] holding_reg_value = modbus_master.ReadHoldingRegisters(r.slave_address, start_address, num_reg);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                if((holding_reg_value != null) && (holding_reg_value.Length >= num_reg))
	  		                                {
				                                for(int jndex=0; jndex<num_reg; jndex++)
						                        {
                                                    synch_context.Post(r.registers[start_index + jndex].SetValue, holding_reg_value[jndex]);
						                        }  

			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok += num_reg;
			                                }
			                                else
									        {
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_READING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;
									}
								}
							}
							
							// Writes are never batched: each register is sent alone in list order,
							// so the device receives them in the order the caller built the list.
							if(r.op == ZBCommRequestParameter.Op.WRITE)
							{
								// The loop condition stops at the first failed write; registers
								// before it have already been written and are not rolled back.
								for(int index=0; (index<r.registers.Length) && !modbus_error; index++)
								{
									ModbusDBTables type = r.registers[index].ModbusRegisterType;
									
									// Only coils and holding registers are written; other tables
									// fall through the switch and are skipped without being
									// counted.
									switch(type)
									{
			                            // Any nonzero PendingData writes the coil as on.
			                            case ModbusDBTables.COIL_REGISTERS:
			                                next_register = string.Format("CoilRegister[{0}]", r.registers[index].Descriptor.Address);
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, "DEBUG#Writing " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_WRITING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
                                            // ---------------------------------------------------------------------                                            
                                            modbus_master.WriteSingleCoil(r.slave_address, r.registers[index].Descriptor.Address, r.registers[index].PendingData != 0);
                                            // ---------------------------------------------------------------------
			                                if(r.callback != null)                       
			                                {
                                                synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                // The write's outcome is judged only by the master's
			                                // Error after the call.
			                                if(modbus_master.Error == ModbusZMonitorError.NO_ERROR)
	  		                                {
			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok++;
			                                }
			                                else
									        {
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_WRITING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;

			                            case ModbusDBTables.HOLDING_REGISTERS:
			                                next_register = string.Format("HoldingRegister[{0}]", r.registers[index].Descriptor.Address);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUG#Writing " + next_register + "...");
			                                }
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, string.Format("STEP#MSG=MSG_COMM_WRITING DETAIL={0} N={1} TOT={2}", next_register, index, r.registers.Length));
			                                }
			                                // Writes PendingData unchanged as the 16-bit register
			                                // value.
			                                modbus_master.WriteSingleRegister(r.slave_address, r.registers[index].Descriptor.Address, r.registers[index].PendingData);
			                                if(r.callback != null)                       
			                                {
			                                    synch_context.Post(r.callback, "DEBUGC#\\c" + modbus_master.QueryDetails + "\\0");
			                                }
			                                if(modbus_master.Error == ModbusZMonitorError.NO_ERROR)
	  		                                {
			                                    if(r.callback != null)
			                                    {
			                                        synch_context.Post(r.callback, "DEBUGC#OK");
			                                    }
			                                    register_ok++;
			                                }
			                                else
									        {
										        modbus_error = true;

			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "DEBUGC#" + string.Format("MODBUS ERROR {0} ({1})", (int)modbus_master.Error, modbus_master.Error.ToString()));
			                                    }
			                                    if(r.callback != null)
			                                    {
                                                    synch_context.Post(r.callback, "ERROR#" + string.Format("ERROR_NUM={0} ERROR_TEXT=MSG_COMM_ERROR_{1} ", (int)modbus_master.Error, modbus_master.Error.ToString())
									                                                 + string.Format("MSG=MSG_COMM_WRITING DETAIL={0}", next_register));
			                                    }
			                                }
			                                break;
									}
								}
							}
						}
		
						// END# is posted after both successful and failed transfers, but only if a
						// callback_message was given; REG_OK against REG_TOT tells the caller how
						// much completed.
						if((r.callback != null) && (r.callback_message != null))
						{
							synch_context.Post(r.callback, string.Format("END#MSG={0} REG_OK={1} REG_TOT={2}", r.callback_message, register_ok, r.registers.Length));
						}
					}
                    catch (Exception e)
					{
						// An exception while processing a request produces only a DEBUG# message;
						// no END# follows, and the worker moves on to the next request.
						if(r.callback != null)
						{
							synch_context.Post(r.callback, "DEBUG#" + string.Format("ERROR: {0}", e.Message));
						}
					}                   
				}
				catch(Exception ex)
				{
                    // Reached when Dequeue, or the error posting itself, throws; the 100 ms pause
                    // keeps a repeating failure from spinning the loop.
                    System.Threading.Thread.Sleep(100);
				}
			}				
		}
	}
}
