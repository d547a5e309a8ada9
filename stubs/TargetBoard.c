/*
 * Stand-in for the programmers' native libraries (i2cinterface.dll for the parallel-port adapter,
 * FTDI's libMPSSE.dll) and for the monitor board behind them: one simulated I2C bus holding an
 * RTD2660 with a 512 KiB SPI flash, an RTD2120 with its two banks, and a 24C02 EDID EEPROM.
 * Built as libi2cinterface.so, with libMPSSE.so a link to it (see TargetBoard.targets).
 */
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>

#define FLASH_SIZE (512 * 1024)
#define BANK0_SIZE (64 * 1024)
#define BANK1_SIZE (32 * 1024)

static uint8_t regs[256];
static uint8_t reg_ptr;
static uint8_t flash[FLASH_SIZE];
static uint8_t flash_status;
static uint8_t page_buf[256];
static int page_len;
static uint32_t stream_addr;
static uint8_t bank0[BANK0_SIZE];
static uint8_t bank1[BANK1_SIZE];
static uint8_t edid[256];
static uint8_t edid_ptr;
static int powered;

static void power_up(void)
{
	const char *name;
	FILE *f;

	if (powered)
		return;
	powered = 1;
	memset(flash, 0xFF, sizeof flash);
	memset(bank0, 0xFF, sizeof bank0);
	memset(bank1, 0xFF, sizeof bank1);
	memset(edid, 0xFF, sizeof edid);
	name = getenv("BELTELOR_EDID");
	if (name && (f = fopen(name, "rb"))) {
		if (fread(edid, 1, sizeof edid, f) == 0)
			memset(edid, 0xFF, sizeof edid);
		fclose(f);
	}
}

/* CRC-8, MSB first, initial value 0, no final xor, polynomial 0x07 */
static uint8_t crc8(const uint8_t *data, uint32_t from, uint32_t to)
{
	uint8_t crc = 0;
	uint32_t i;
	int bit;

	for (i = from; i <= to; i++) {
		crc ^= data[i];
		for (bit = 0; bit < 8; bit++)
			crc = (crc & 0x80) ? (uint8_t)((crc << 1) ^ 0x07) : (uint8_t)(crc << 1);
	}
	return crc;
}

static uint32_t reg24(uint8_t r)
{
	return ((uint32_t)regs[r] << 16 | regs[r + 1] << 8 | regs[r + 2]) & (FLASH_SIZE - 1);
}

static void set_reg24(uint8_t r, uint32_t value)
{
	regs[r] = (uint8_t)(value >> 16);
	regs[r + 1] = (uint8_t)(value >> 8);
	regs[r + 2] = (uint8_t)value;
}

static void flash_command(void)
{
	uint32_t addr = reg24(0x64);

	switch (regs[0x61]) {
	case 0xAB:
		regs[0x67] = regs[0x68] = 0x12;
		break;
	case 0x9F:
		regs[0x67] = 0xC2;
		regs[0x68] = 0x20;
		regs[0x69] = 0x13;
		break;
	case 0x01:
		flash_status = regs[0x64];
		break;
	case 0xC7:
		if (!(flash_status & 0x1C))
			memset(flash, 0xFF, sizeof flash);
		break;
	case 0x03:
		regs[0x67] = flash[addr];
		stream_addr = addr;
		break;
	}
}

static void program_instruction(uint8_t value)
{
	uint32_t addr = reg24(0x64);
	int i;

	if (value & 0x20) {
		if (!(flash_status & 0x1C))
			for (i = 0; i < page_len; i++)
				flash[(addr + i) & (FLASH_SIZE - 1)] &= page_buf[i];
		set_reg24(0x64, addr + page_len);
		page_len = 0;
	}
	if (value & 0x04)
		regs[0x75] = addr <= reg24(0x72) ? crc8(flash, addr, reg24(0x72)) : 0;
	regs[0x6F] = value & ~0x24;
}

static uint8_t *selected_bank(uint32_t *size)
{
	*size = (regs[0x90] & 0x20) ? BANK1_SIZE : BANK0_SIZE;
	return (regs[0x90] & 0x20) ? bank1 : bank0;
}

static void rtd_write_register(uint8_t r, uint8_t value)
{
	uint32_t size, addr, end;
	uint8_t *bank;

	switch (r) {
	case 0x60:
		regs[r] = value & ~0x01;
		if (value & 0x01)
			flash_command();
		return;
	case 0x6F:
		program_instruction(value);
		return;
	case 0x70:
		if (page_len < (int)sizeof page_buf)
			page_buf[page_len++] = value;
		return;
	case 0x90:
		if (value & 0x80) {
			memset(bank0, 0xFF, sizeof bank0);
			memset(bank1, 0xFF, sizeof bank1);
		}
		regs[r] = value & ~0x88;
		return;
	case 0xA2:
		if (value & 0x80) {
			bank = selected_bank(&size);
			addr = (uint32_t)(regs[0x92] << 8 | regs[0x93]);
			end = (uint32_t)(regs[0xA0] << 8 | regs[0xA1]);
			regs[0xA3] = (addr <= end && end < size) ? crc8(bank, addr, end) : 0;
			value = 0x40;
		}
		regs[r] = value;
		return;
	default:
		regs[r] = value;
	}
}

static uint8_t rtd_read_register(uint8_t r)
{
	if (r == 0x70)
		return flash[stream_addr++ & (FLASH_SIZE - 1)];
	return regs[r];
}

/* One transfer with a 7-bit address; returns 0 when no device answers. */
static int bus_write(uint8_t addr, const uint8_t *data, uint32_t len)
{
	uint32_t i, size, base;
	uint8_t page, *bank;

	power_up();
	if (addr == 0x4A || addr == 0x4B) {
		if (len == 0)
			return 1;
		reg_ptr = data[0];
		if (reg_ptr == 0x94) {
			/* RTD2120 data: the bytes are programmed from the address in 0x92-0x93 */
			bank = selected_bank(&size);
			base = (uint32_t)(regs[0x92] << 8 | regs[0x93]);
			for (i = 1; i < len; i++)
				bank[(base + i - 1) % size] &= data[i];
			return 1;
		}
		for (i = 1; i < len; i++) {
			rtd_write_register(reg_ptr, data[i]);
			if (addr == 0x4B)
				reg_ptr++;
		}
		return 1;
	}
	if (addr == 0x50) {
		if (len == 0)
			return 1;
		edid_ptr = data[0];
		page = edid_ptr & 0xF8;
		for (i = 1; i < len; i++) {
			edid[edid_ptr] = data[i];
			edid_ptr = page | ((edid_ptr + 1) & 0x07);
		}
		return 1;
	}
	return 0;
}

static int bus_read(uint8_t addr, uint8_t *data, uint32_t len)
{
	uint32_t i;

	power_up();
	if (addr == 0x4A || addr == 0x4B) {
		for (i = 0; i < len; i++) {
			data[i] = rtd_read_register(reg_ptr);
			if (addr == 0x4B)
				reg_ptr++;
		}
		return 1;
	}
	if (addr == 0x50) {
		for (i = 0; i < len; i++)
			data[i] = edid[edid_ptr++];
		return 1;
	}
	return 0;
}

/* i2cinterface: 8-bit addresses, bit 0 set for a read */

uint32_t I2CInit(uint16_t portAddress, uint32_t delayTicks)
{
	(void)portAddress;
	(void)delayTicks;
	power_up();
	return 1;
}

uint32_t I2CWrite(uint8_t addr, const uint8_t *data, uint32_t len)
{
	return (uint32_t)bus_write(addr >> 1, data, len);
}

uint32_t I2CRead(uint8_t addr, uint8_t *data, uint32_t len)
{
	return (uint32_t)bus_read(addr >> 1, data, len);
}

/* libMPSSE: one FT232H channel, 7-bit addresses */

enum { FT_OK = 0, FT_INVALID_HANDLE = 1, FT_DEVICE_NOT_FOUND = 2, FT_INVALID_PARAMETER = 6 };
enum { FT_DEVICE_232H = 8, FT_FLAGS_HISPEED = 2, I2C_TRANSFER_OPTIONS_BREAK_ON_NACK = 4 };

typedef struct {
	uint32_t Flags;
	uint32_t Type;
	uint32_t ID;
	uint32_t LocId;
	char SerialNumber[16];
	char Description[64];
	void *ftHandle;
} FT_DEVICE_LIST_INFO_NODE;

typedef struct {
	uint32_t ClockRate;
	uint8_t LatencyTimer;
	uint32_t Options;
} ChannelConfig;

static int channel;
static int channel_open;

static int valid(void *handle)
{
	return handle == &channel && channel_open;
}

int I2C_GetNumChannels(uint32_t *numChannels)
{
	*numChannels = 1;
	return FT_OK;
}

int I2C_GetChannelInfo(uint32_t index, FT_DEVICE_LIST_INFO_NODE *chanInfo)
{
	if (index != 0)
		return FT_INVALID_PARAMETER;
	memset(chanInfo, 0, sizeof *chanInfo);
	chanInfo->Flags = FT_FLAGS_HISPEED;
	chanInfo->Type = FT_DEVICE_232H;
	chanInfo->ID = 0x04036014;
	chanInfo->LocId = 0x1021;
	strcpy(chanInfo->SerialNumber, "FT0BOARD");
	strcpy(chanInfo->Description, "Simulated FT232H");
	return FT_OK;
}

int I2C_OpenChannel(uint32_t index, void **handle)
{
	if (index != 0)
		return FT_INVALID_PARAMETER;
	channel_open = 1;
	*handle = &channel;
	return FT_OK;
}

int I2C_InitChannel(void *handle, ChannelConfig *config)
{
	if (!valid(handle))
		return FT_INVALID_HANDLE;
	if (config->ClockRate == 0)
		return FT_INVALID_PARAMETER;
	power_up();
	return FT_OK;
}

int I2C_CloseChannel(void *handle)
{
	if (!valid(handle))
		return FT_INVALID_HANDLE;
	channel_open = 0;
	return FT_OK;
}

int I2C_DeviceRead(void *handle, uint32_t deviceAddress, uint32_t sizeToTransfer, uint8_t *buffer,
	uint32_t *sizeTransferred, uint32_t options)
{
	(void)options;
	*sizeTransferred = 0;
	if (!valid(handle))
		return FT_INVALID_HANDLE;
	if (!bus_read((uint8_t)deviceAddress, buffer, sizeToTransfer))
		return FT_DEVICE_NOT_FOUND;
	*sizeTransferred = sizeToTransfer;
	return FT_OK;
}

int I2C_DeviceWrite(void *handle, uint32_t deviceAddress, uint32_t sizeToTransfer, uint8_t *buffer,
	uint32_t *sizeTransferred, uint32_t options)
{
	*sizeTransferred = 0;
	if (!valid(handle))
		return FT_INVALID_HANDLE;
	if (!bus_write((uint8_t)deviceAddress, buffer, sizeToTransfer)) {
		/* without BreakOnNack every byte is still clocked out */
		if (!(options & I2C_TRANSFER_OPTIONS_BREAK_ON_NACK))
			*sizeTransferred = sizeToTransfer;
		return FT_DEVICE_NOT_FOUND;
	}
	*sizeTransferred = sizeToTransfer;
	return FT_OK;
}

int FT_ReadGPIO(void *handle, uint8_t *value)
{
	if (!valid(handle))
		return FT_INVALID_HANDLE;
	*value = 0;
	return FT_OK;
}
