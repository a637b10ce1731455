PRELOAD = $(CURDIR)/stubs/ptyserial.so
PORT = /tmp/djx81

.PHONY: test run

$(PRELOAD): stubs/ptyserial.c
	gcc -shared -fPIC -o $@ $< -ldl

test: $(PRELOAD)
	LD_PRELOAD=$(PRELOAD) xvfb-run -a -s -noreset dotnet test tests

run: $(PRELOAD)
	dotnet build src
	python3 stubs/djx81_device.py $(PORT) $(PORT)-flash.bin & \
	LD_PRELOAD=$(PRELOAD) mono src/bin/Debug/net48/DJX81_Flash_win7.exe; \
	kill $$!
